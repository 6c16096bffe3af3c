/*
 * Implements RSA with PKCS #1 v1.5 padding on top of an arbitrary-precision LargeNumber type.
 * ImportParameters turns key material into LargeNumber fields. The padding methods build a block
 * of exactly elenMlpuD bytes and pass it to RawPublicEncrypt or RawPrivateDecrypt, which do one
 * ModPow against e74TlUspa and left-pad the result back to that length. Signing sends a type 1
 * block through the private exponent, and verification reverses it with the public exponent before
 * checking the framing and the DigestInfo prefix. LargeNumber keeps a magnitude as 32-bit words,
 * least significant first, with a count of used words, and hands the heavy arithmetic to
 * NumberMath.
 */
namespace Licensing2
{
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Xml;
using Loader;

internal partial class DecryptingLicenseProvider : LicenseProvider {
	internal partial class RsaPkcs1Provider:RSA {
	
		/// <summary>
		/// Each component is read from its big-endian byte array. A private member stays null when
		/// its parameter is null, so a public-only key imports with PrivateExponent null, and
		/// RawPrivateDecrypt then refuses to run.
		/// </summary>
		public override void ImportParameters(RSAParameters parameters){
			e74TlUspa=new LargeNumber(parameters.Modulus);
			PublicExponent=new LargeNumber(parameters.Exponent);
			
			PrimeP=object.ReferenceEquals(parameters.P,null)?null:new LargeNumber(parameters.P);
			PrimeQ=object.ReferenceEquals(parameters.Q,null)?null:new LargeNumber(parameters.Q);
			
			DpExponent=object.ReferenceEquals(parameters.DP,null)?null:new LargeNumber(parameters.DP);
			DqExponent=object.ReferenceEquals(parameters.DQ,null)?null:new LargeNumber(parameters.DQ);
			
			InverseQ=object.ReferenceEquals(parameters.InverseQ,null)?null:new LargeNumber(parameters.InverseQ);
			PrivateExponent=object.ReferenceEquals(parameters.D,null)?null:new LargeNumber(parameters.D);
		}
		public override RSAParameters ExportParameters(Boolean includePrivateParameters){
			RSAParameters result=new RSAParameters();
			result.Modulus=e74TlUspa.GetBytes();
			result.Exponent=PublicExponent.GetBytes();
			if(includePrivateParameters){
				result.P=PrimeP.GetBytes();
				result.Q=PrimeQ.GetBytes();
				result.DP=DpExponent.GetBytes();
				result.DQ=DqExponent.GetBytes();
				result.InverseQ=InverseQ.GetBytes();
				result.D=PrivateExponent.GetBytes();
			}
			return result;
		}
		/// <summary>
		/// Plain RSA with the public exponent. The input must be exactly elenMlpuD bytes and, read
		/// as a big-endian number, below e74TlUspa. The result is value^e mod e74TlUspa, returned
		/// at the same fixed length.
		/// </summary>
		public Byte[]RawPublicEncrypt(Byte[]input){
			// Sanity.
			if(input.Length!=elenMlpuD){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(30848));
			}
			
			if(object.ReferenceEquals(e74TlUspa,null)){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(30920));
			}
				
			LargeNumber value=new LargeNumber(input);
			
			if(value>=e74TlUspa){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(30946));
			}
			
			value=value.ModPow(/*exp=*/PublicExponent,/*n=*/e74TlUspa);
			Byte[]output=value.GetBytes();
			// If GetBytes yields fewer than elenMlpuD bytes, PadToLength prefixes zeros, so
			// DecryptPkcs1 and VerifyDigest can read block[0] and block[1] at fixed positions.
			return PadToLength(output,elenMlpuD);
		}
		/// <summary>
		/// Same checks and output shape as RawPublicEncrypt, but raises to PrivateExponent.
		/// DecryptPkcs1 uses it to decrypt, and SignDigest uses it to sign.
		/// </summary>
		public Byte[]RawPrivateDecrypt(Byte[]input){
			if(input.Length!=elenMlpuD){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(30992));
			}
			
			if(object.ReferenceEquals(PrivateExponent,null)){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31064));
			}
			
			LargeNumber value=new LargeNumber(input);
			
			if(value>=e74TlUspa){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31106));
			}
			
			value=value.ModPow(/*exp=*/PrivateExponent,/*n=*/e74TlUspa);
			Byte[]output=value.GetBytes();
			return PadToLength(output,elenMlpuD);
		}
		
		/// <summary>
		/// Only the primes, e74TlUspa and PublicExponent are read here. Example: p=5 and q=11 give
		/// 55 and phi 40, so e=3 passes while e=5 fails the gcd test.
		/// </summary>
		public Boolean ValidateKeyPair(){
			// Check that p*q == n
			LargeNumber p_x_q=PrimeP*PrimeQ;
			
			if(p_x_q!=e74TlUspa)return false;
			// Check that gcd(e, (p-1)*(q-1)) == 1

			LargeNumber p_1=PrimeP-1;
			LargeNumber q_1=PrimeQ-1;
			LargeNumber phi_n=p_1*q_1;
			LargeNumber gcd=PublicExponent.Gcd(phi_n);
			if(gcd!=1u)return false;
			return true;
		}
		
		// Only PKCS1.
		public Byte[]EncryptPkcs1(Byte[]data, Boolean useOaep){
			// Sanity.
			if(useOaep){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31152));
			}
			
			// The block is 0x00 0x02, then paddingLength random non-zero bytes, then 0x00, then
			// the data. The data can therefore be at most elenMlpuD-11 bytes, which is 117 for a
			// 128-byte block.
			Int32 dataLength=data.Length;
			Int32 paddingLength=elenMlpuD-/*hdr:*/3-dataLength;
			if(paddingLength<8){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31222));
			}
			
			Byte[]block=new Byte[elenMlpuD];
			block[0]=0;
			block[1]=2; // => Type 2.
				
			Byte[]padding=new Byte[paddingLength];
			RNGCryptoServiceProvider rng=new RNGCryptoServiceProvider();
			rng.GetBytes(padding);
			// Padding bytes must be non-zero because DecryptPkcs1 treats the first zero after the
			// header as the separator. A random zero becomes the low byte of its index, and
			// positions whose index has low byte 0 (0, 256, ...) are set to 1.
			for(Int32 index=0;index<paddingLength;index++){
				if(padding[index]==0)padding[index]=(Byte)index;
				if((Byte)index==0)padding[index]=1;
			}
			Array.Copy(padding,0,block,2,paddingLength);
			block[paddingLength+2]=0;

			Array.Copy(data,0,block,paddingLength+3,dataLength);
			return RawPublicEncrypt(block);
		}
		public Byte[]DecryptPkcs1(Byte[]input, Boolean useOaep){
			// Sanity.
			if(useOaep){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31254));
			}
				
			// RawPrivateDecrypt checks the input length and returns elenMlpuD bytes, so both
			// header bytes exist.
			Byte[]block=RawPrivateDecrypt(input);
				
			if(block[0]!=0||block[1]!=2){ // Type 2
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31324));
			}
			Int32 length=block.Length;
			// The first zero at or after index 2 ends the padding, and everything after it is
			// returned. The loop stops before the last byte, so a zero only there, or no zero at
			// all, reaches the exception below. Example: the 10-byte block 00 02 A B C 00 W X Y Z
			// yields W X Y Z.
			for(Int32 index=2;index<length-1;index++){
				if(block[index]==0){ // Starting data is after a zero.
					index++;
					Int32 dataLength=length-index;
					Byte[]data=new Byte[dataLength];
					Array.Copy(block,index,data,0,dataLength);
					return data;
				}
			}
			throw new ArgumentException(ResourceLoader.DecryptPayloadText(31374));
		}
		
		/// <summary>
		/// Compares the OID case-insensitively against two mapped names. The first match yields MD5
		/// and the second SHA1; any other OID throws.
		/// </summary>
		public HashAlgorithmId GetHashAlgorithmId(String oid){
			if(String.Compare(oid,CryptoConfig.MapNameToOID(ResourceLoader.DecryptPayloadText(31408)),/*ignoreCase*/true)==0){
				return HashAlgorithmId.MD5;
			}else if(String.Compare(oid,CryptoConfig.MapNameToOID(ResourceLoader.DecryptPayloadText(31418)),/*ignoreCase*/true)==0){
				return HashAlgorithmId.SHA1;
			}else{
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31430));
			}
		}
		public Byte[]SignHash(Byte[]hash, String oid){
			HashAlgorithmId algorithm=GetHashAlgorithmId(oid);
			return SignDigest(hash,algorithm);
		}
		/// <summary>
		/// Builds 0x00 0x01, paddingLength bytes of 0xFF, 0x00, then either the raw digest or a
		/// DigestInfo prefix followed by the digest, and raises the block to the private exponent.
		/// Example for SHA1 with 128 bytes: 128-3-35=90 bytes of 0xFF, and 2+90+1+15+20=128.
		/// </summary>
		public Byte[]SignDigest(Byte[]digest, HashAlgorithmId algorithm){
			Int32 digestLength=digest.Length;
			Int32 paddingLength=0;

			// Construct the padding
			switch(algorithm){
				case HashAlgorithmId.Raw:
					paddingLength=elenMlpuD-/*.Hdr:*/3-digestLength;
					break;
				case HashAlgorithmId.MD2:
				case HashAlgorithmId.MD4:
				case HashAlgorithmId.MD5:
				digestLength=digest.Length;
					if(digestLength!=16){
						throw new ArgumentException(ResourceLoader.DecryptPayloadText(31486));
					}
					paddingLength=elenMlpuD-/*.Hdr*/3-/*DigestInfo.Length:*/34;
					break;
				case HashAlgorithmId.SHA1:
					digestLength=digest.Length;
					if(digestLength!=20){
						throw new ArgumentException(ResourceLoader.DecryptPayloadText(31554));
					}
					paddingLength=elenMlpuD-/*.Hdr*/3-/*DigestInfo.Length:*/35;
					break;
			}
			
			// An algorithm value outside the listed cases leaves paddingLength at 0, so it fails
			// here too, as does a Raw digest too long for the block.
			if(paddingLength<8){
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31624));
			}
				
			Byte[]block=new Byte[elenMlpuD];
				
			block[0]=0;
			block[1]=1; // => Type 1
			for(Int32 index=0;index<paddingLength;index++){
				block[index+2]=255;
			}
			block[paddingLength+2]=0;
				
			switch(algorithm){
				case HashAlgorithmId.Raw:
					Array.Copy(digest,0,block,paddingLength+3,digestLength);
					break;
				case HashAlgorithmId.MD2:
				case HashAlgorithmId.MD4:
				case HashAlgorithmId.MD5:
					// MD2, MD4 and MD5 share the 18-byte prefix. Its byte at offset 13 is then
					// overwritten with the numeric algorithm id, which VerifyDigest checks. For
					// 128 bytes: 91 bytes of 0xFF, and 2+91+1+18+16=128.
					Array.Copy(Md5DigestInfoPrefix,0,block,paddingLength+3,/* 1+8+6 */18);
					block[paddingLength+3+/*1+8+5*/13]=(Byte)algorithm;
					Array.Copy(digest,0,block,paddingLength+3+/*1+8+6 */18,digestLength);
					break;
				case HashAlgorithmId.SHA1:
					Array.Copy(Sha1DigestInfoPrefix,0,block,paddingLength+3,/* 1+8+5 */15);
					Array.Copy(digest,0,block,paddingLength+3+/* 1+8+5 */15,digestLength);
					break;
			}
			
			return RawPrivateDecrypt(block);	
		}
		public Boolean VerifyHash(Byte[]hash, String oid, Byte[]signature){
			HashAlgorithmId algorithm=GetHashAlgorithmId(oid);
			return VerifyDigest(hash,signature,algorithm);
		}
		/// <summary>
		/// Requires 0x00 0x01 and then only 0xFF bytes up to the first zero; any other byte ends
		/// the scan with false. The count after the separator picks the layout: 34 for the MD
		/// family, 35 for SHA1, anything else for a raw digest.
		/// </summary>
		public Boolean VerifyDigest(Byte[]digest, Byte[]signature, HashAlgorithmId algorithm){
			Int32 signatureLength=signature.Length;

			if(signatureLength!=elenMlpuD)return false;

			Byte[]block=RawPublicEncrypt(signature);
			
			// Sanity checks.
			if(block[0]!=0||block[1]!=1)return false;
			
			Int32 length=block.Length;
			for(Int32 index=2;index<length-1;index++){
				Byte value=block[index];
				// Skip the 0x00 byte sep.
				if(value==0){
					index++;
					Int32 remaining=length-index;
					
					// Try the combinations...
					if(remaining==34){
						// The id byte written by SignDigest must match the requested algorithm. It
						// is then cleared so the shared prefix can be compared as stored; block is
						// not returned, so the change stays local.
						if(block[index+/*1+8+5*/13]!=(Byte)algorithm)return false;
						block[index+/*1+8+5*/13]=0;
						if(!MatchBytes(block,index,Md5DigestInfoPrefix,0,/* 1+8+6 */18)){
							return false;
						}
						return MatchBytes(block,index+/*1+8+6 */18,digest,0,16);
					}else if(remaining==35&&algorithm==HashAlgorithmId.SHA1){ 
						if(!MatchBytes(block,index,Sha1DigestInfoPrefix,0,/* 1+8+5 */15)){
							return false;
						}
						return MatchBytes(block,index+/*1+8+5 */15,digest,0,20);
					}else{
						// A raw digest is accepted only when Raw was requested and the bytes after
						// the separator equal the digest exactly.
						return remaining == digest.Length && 
							   algorithm == HashAlgorithmId.Raw && 
							   MatchBytes(block,index,digest,0,remaining);
					}
				}else if(value!=255){
					// Nasty byte.
					break;
				}
			}
			return false;
		}
		
		/// <summary>
		/// GetHashId runs before hashing, so an unsupported algorithm throws before any work is
		/// done.
		/// </summary>
		public Byte[]ComputeSignature(Byte[]data, HashAlgorithm hashAlgorithm){
			HashAlgorithmId algorithm=GetHashId(hashAlgorithm);
			Byte[]hash=hashAlgorithm.ComputeHash(data);
			Byte[]signature=SignDigest(hash,algorithm);
			return signature;
		}
		public Boolean VerifySignature(Byte[]data, HashAlgorithm hashAlgorithm, Byte[]signature){
			HashAlgorithmId algorithm=GetHashId(hashAlgorithm);
			Byte[]hash=hashAlgorithm.ComputeHash(data);
			return VerifyDigest(hash,signature,algorithm);
		}
		/// <summary>
		/// The RSA base class routes raw value operations here with no padding added.
		/// </summary>
		public override Byte[]EncryptValue(Byte[]rgb){
			return RawPublicEncrypt(rgb);
		}
		public override Byte[]DecryptValue(Byte[]rgb){
			return RawPrivateDecrypt(rgb);
		}
		public override String KeyExchangeAlgorithm{get{return ResourceLoader.DecryptPayloadText(31656);}}
		public override String SignatureAlgorithm{get{return ResourceLoader.DecryptPayloadText(31690);}}
		/// <summary>
		/// The size in bits follows the block length, so 128 bytes give 1024. The setter cannot
		/// change it.
		/// </summary>
		public override Int32 KeySize{
			get{return 8*elenMlpuD;}
			set{throw new ArgumentException();}
		}
		
		/// <summary>
		/// Drops every key reference. Later raw operations then throw ArgumentException from their
		/// length or null checks.
		/// </summary>
		protected override void Dispose(Boolean disposing){
			e74TlUspa=PublicExponent=PrimeP=PrimeQ=DpExponent=DqExponent=InverseQ=PrivateExponent=null;
		}

		/// <summary>
		/// Compares count bytes starting at the two offsets and returns false at the first
		/// difference. A count of 0 returns true.
		/// </summary>
		Boolean MatchBytes(Byte[]left, Int32 leftOffset, Byte[]right, Int32 rightOffset, Int32 count){
			for(Int32 index=0;index<count;index++){
				if(left[index+leftOffset]!=right[index+rightOffset])return false;
			}
			return true;
		}
		/// <summary>
		/// Left-pads with zeros to the given length. Data that is already that long or longer comes
		/// back as the same array. Example: 126 bytes padded to 128 gain two leading zeros.
		/// </summary>
		Byte[]PadToLength(Byte[]data, Int32 length){
			Int32 dataLength=data.Length;
			if(dataLength>=length)return data;
			Byte[]result=new Byte[length];
			Int32 offset=length-dataLength;
			for(Int32 index=0;index<offset;index++){
				result[index]=0;
			}
			Array.Copy(data,0,result,offset,dataLength);
			return result;
		}	
		/// <summary>
		/// Base64 of the number's GetBytes form, the same encoding that ReadXmlComponent decodes.
		/// </summary>
		String ToBase64Text(LargeNumber value){
			
			Byte[]bytes=value.GetBytes();
			return Convert.ToBase64String(bytes);
			
		}
		/// <summary>
		/// Fills target only when name equals expected, ignoring case. On a mismatch the reader is
		/// not advanced and target is left unchanged.
		/// </summary>
		Boolean ReadXmlComponent(XmlReader reader, String name/*match*/, String expected, ref LargeNumber target){
			if(String.Compare(name,expected,/*ignoreCase*/true)!=0)return false;
			
			String text=reader.ReadString();
			Byte[]bytes=Convert.FromBase64String(text);
			LargeNumber value=new LargeNumber(bytes);
			target=value;
			return true;
		}
		/// <summary>
		/// Type identity is tested with ReferenceEquals, so only the exact resolved types match; a
		/// subclass falls through to the exception.
		/// </summary>
		HashAlgorithmId GetHashId(HashAlgorithm hashAlgorithm){
			Type type=hashAlgorithm.GetType();
			if(object.ReferenceEquals(type,Type.GetTypeFromHandle(ResourceLookup.RuntimeHandles.ResolveTypeHandle(16777326)))){
				return HashAlgorithmId.MD5;
			}else if(object.ReferenceEquals(type,Type.GetTypeFromHandle(ResourceLookup.RuntimeHandles.ResolveTypeHandle(16777475)))){
				return HashAlgorithmId.SHA1;
			}else{
				throw new ArgumentException(ResourceLoader.DecryptPayloadText(31778)); 
			}
		}
		/// <summary>
		/// Builds the two prefixes that SignDigest and VerifyDigest copy and compare, 18 and 15
		/// bytes long, matching the counts those methods use.
		/// </summary>
		static RsaPkcs1Provider(){
			Md5DigestInfoPrefix=new byte[]{
				0x30,0x20,0x30,0x0c,0x06,0x08,0x2a,0x86,0x48,0x86,0xf7,0x0d,0x02,0x00,0x05,0x00,
				0x04,0x10};
			
			Sha1DigestInfoPrefix=new byte[]{
				0x30,0x21,0x30,0x09,0x06,0x05,0x2b,0x0e,0x03,0x02,0x1a,0x05,0x00,0x04,0x14
				};
		}
	}	
	
	// ---------------

	partial class LargeNumber{
	
		/// <summary>
		/// Number of significant entries in Words, counted from index 0, which holds the least
		/// significant 32 bits. Words may be longer than this count.
		/// </summary>
		uint UsedLength=1; // Used length...ALWAYS > 0.
		uint[]Words;
		
		// "import" Constructor.
		public LargeNumber(
		Sign sign,
		uint length // Nd =/= 0
		):base(){
			// Alloc length.
			Words=new uint[length];
			// All length words, zero at allocation, count as used until the caller fills them and
			// calls Normalize, as operator * does.
			UsedLength=length;
		}
		
		// "copy" Constructor.
		public LargeNumber(
		LargeNumber source
		):base(){
			// Alloc.
			Words=(uint[])source.Words.Clone();
			// Clone gives the copy its own Words array, so changing one number leaves the other
			// intact.
			UsedLength=source.UsedLength;
		}

		// "copy" + size Constructor.
		public LargeNumber(LargeNumber source, uint length):base(){
			// Alloc length.
			Words=new uint[length];
		
			// Copies only the used words into a buffer of the requested size. length must be at
			// least source.UsedLength or indexing throws; the extra words stay zero.
			for(uint i=0u;i<source.UsedLength;i++){
				Words[i]=source.Words[i];
			}
			UsedLength=source.UsedLength;
		}
			
		/// <summary>
		/// Reads data as big-endian. Each group of four bytes from the end fills the next word,
		/// starting at Words[0], and 1 to 3 leading bytes form the top word. Example:
		/// {01,02,03,04,05} gives UsedLength 2, Words[0]=0x02030405 and Words[1]=0x01.
		/// </summary>
		public LargeNumber(Byte[]data):base(){
			// Alloc length.
			UsedLength=(uint)(data.Length>>2);
			Int32 remainder=data.Length&3;
			if(remainder!=0)UsedLength++;
		
			Words=new uint[UsedLength];
			
			Int32 index=data.Length-1;
			Int32 word=0;
			while(index>=3){
				Words[word]=((uint)(data[index-3]<<24)|(uint)(data[index-2]<<16)|(uint)(data[index-1]<<8)|data[index]);
				index-=4;
				word++;
			}
			switch(remainder){
				case 1:
					Words[UsedLength-1]=data[0];
					break;
				case 2:
					Words[UsedLength-1]=(uint)((data[0]<<8)|data[1]);
					break;
				case 3:
					Words[UsedLength-1]=(uint)((data[0]<<16)|(data[1]<<8)|data[2]);
					break;
			}
			Normalize();
		}
		
		public LargeNumber(uint value):base(){
			// Alloc length.
			
			UsedLength=1;
			Words=new uint[]{value};
		}
			
		public LargeNumber(ulong value):base(){
			// Alloc length.
			UsedLength=1;
			// The low word comes first, so 0x100000002 becomes {2,1} before Normalize runs.
			Words=new uint[]{(uint)(value),(uint)(value>>32)};
			UsedLength=2;
			Normalize();
		}
		
		public static implicit operator LargeNumber(uint value){
			return new LargeNumber(value);
		}
		/// <summary>
		/// A negative int has no LargeNumber form, so the conversion throws instead of wrapping.
		/// </summary>
		public static implicit operator LargeNumber(int value){
			if(value<0){
				throw new ArgumentOutOfRangeException(ResourceLoader.DecryptPayloadText(31824));
			}
			return new LargeNumber((uint)value);
		}
		public static implicit operator LargeNumber(ulong value){
			return new LargeNumber(value);
		}
		
		// Addition:
		public static LargeNumber operator +(LargeNumber left, LargeNumber right){
			// A zero operand returns a fresh copy of the other operand, so the result never shares
			// Words with an input. Otherwise NumberMath.Add does the work.
			if(left==0u){
				return new LargeNumber(right);
			}else if(right==0u){
				return new LargeNumber(left);
			}
			return NumberMath.Add(left,right);
		}
		// Subtraction:
		public static LargeNumber operator -(LargeNumber left, LargeNumber right){
			// Results are never negative. A zero right operand copies left and equal values give
			// 0. A smaller left operand, including a zero left with a non-zero right, throws
			// ArithmeticException.
			if(right==0u){
				return new LargeNumber(left);
			}else if(left==0u){
				throw new ArithmeticException();
			}
			switch(NumberMath.Compare(left,right)){
				case Sign.Zero:
					return(LargeNumber)0;
				case Sign.Positive:
					return NumberMath.Subtract(left,right);
				case Sign.Negative:
					throw new ArithmeticException();
			}
			throw new Exception();
		}
		
		/// <summary>
		/// The remainder takes the divisor's sign: 7 % 3 is 1, and 7 % -3 is -1, computed as the
		/// negated remainder by 3.
		/// </summary>
		public static Int32 operator %(LargeNumber value, Int32 divisor){
			if(divisor>0){
				return(Int32)NumberMath.ModuloWord(value,(uint)divisor);
			}
			return-(Int32)NumberMath.ModuloWord(value,(uint)-divisor);
		}
		public static uint operator %(LargeNumber value, uint divisor){
			return NumberMath.ModuloWord(value,divisor);
		}
		public static LargeNumber operator %(LargeNumber value, LargeNumber divisor){
			// Going by the two operators, DivMod returns the quotient at index 0 and the remainder
			// at index 1.
			return NumberMath.DivMod(value,divisor)[1];
		}
		/// <summary>
		/// Only positive int divisors are accepted; zero or a negative divisor throws.
		/// </summary>
		public static LargeNumber operator /(LargeNumber value, Int32 divisor){
			if(divisor>0){
				return NumberMath.DivideWord(value,(uint)divisor);
			}
			throw new ArithmeticException();
		}
		public static LargeNumber operator /(LargeNumber value, LargeNumber divisor){
			return NumberMath.DivMod(value,divisor)[0];
		}
		
		public static LargeNumber operator *(LargeNumber left, LargeNumber right){
			// Sanity
			if(left==0u||right==0u){
				return(LargeNumber)0;
			}
			// These checks make sure each Words array really holds UsedLength entries before
			// Multiply reads them.
			if(left.Words.Length<left.UsedLength){
				throw new IndexOutOfRangeException(ResourceLoader.DecryptPayloadText(31838));
			}
			if(right.Words.Length<right.UsedLength){
				throw new IndexOutOfRangeException(ResourceLoader.DecryptPayloadText(31874));
			}
			// An a-word number times a b-word number fits in a+b words; for example, 0xFFFFFFFF
			// squared is 0xFFFFFFFE00000001, two words. The top word can still be zero, as with
			// 2*3, so Normalize follows.
			LargeNumber result=new LargeNumber(
				Sign.Positive,
				left.UsedLength+right.UsedLength);
			NumberMath.Multiply(
				left.Words,0,left.UsedLength,
				right.Words,0,right.UsedLength,
				result.Words,0);
			result.Normalize();
			return result;
		}
		/// <summary>
		/// Negative factors throw. Factors 0 and 1 skip NumberMath, and 1 returns a copy.
		/// </summary>
		public static LargeNumber operator *(LargeNumber value, Int32 factor){
			if(factor<0){
				throw new ArithmeticException();
			}
			if(factor==0){
				return(LargeNumber)0;
			}else if(factor==1){
				return new LargeNumber(value);
			}
			return NumberMath.MultiplyWord(value,(uint)factor);
		}
	}
}
}
