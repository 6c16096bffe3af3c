/*
 * Holds the RSA provider's key numbers and the big-integer arithmetic it runs on. LargeNumber
 * keeps a non-negative value as little-endian 32-bit words and converts to
 * System.Numerics.BigInteger for nearly every operation: comparison, modular power, GCD, addition,
 * subtraction and division. NumberMath gathers those operations as static helpers that return new
 * LargeNumber values built by FromBigInteger. Only Multiply works directly on word arrays, writing
 * into a buffer the caller supplies. The modulus length in bytes is read back through GetBytes, so
 * it follows the modulus's value rather than a stored size.
 */
using System;
using System.ComponentModel;
using System.Numerics;

namespace Licensing2
{
	internal partial class DecryptingLicenseProvider : LicenseProvider
	{
		internal partial class RsaPkcs1Provider
		{
			// The modulus.
			LargeNumber e74TlUspa;
			LargeNumber PublicExponent;
			LargeNumber PrimeP;
			LargeNumber PrimeQ;
			LargeNumber DpExponent;
			LargeNumber DqExponent;
			LargeNumber InverseQ;
			LargeNumber PrivateExponent;

			static Byte[] Md5DigestInfoPrefix;
			static Byte[] Sha1DigestInfoPrefix;

			// The modulus length in bytes; ImportParameters sets none, so it is taken from the modulus.
			Int32 elenMlpuD
			{
				// A modulus with its top bit set, such as a 1024-bit one, gives 128 bytes once
				// GetBytes drops the sign byte; a missing modulus gives 0.
				get { return object.ReferenceEquals(e74TlUspa, null) ? 0 : e74TlUspa.GetBytes().Length; }
			}
		}

		enum Sign
		{
			/// <summary>
			/// These values match the -1, 0 and 1 that Compare produces, so a comparison result
			/// casts straight to Sign.
			/// </summary>
			Negative = -1,
			Zero,
			Positive
		}

		/// <summary>
		/// A non-negative big integer: little-endian words, of which UsedLength are in use.
		/// </summary>
		partial class LargeNumber
		{
			// Drops the high zero words, keeping at least one.
			public void Normalize()
			{
				// A number whose high words are zero still gives the right value through
				// ToBigInteger, but operator == with a uint expects UsedLength 1 and so needs this
				// trimming first.
				while (UsedLength > 1 && Words[UsedLength - 1] == 0)
				{
					UsedLength--;
				}
			}

			// Big-endian, without leading zeros.
			public Byte[] GetBytes()
			{
				// ToByteArray is little-endian two's complement and adds a 0x00 byte above a top
				// byte of 0x80 or more; the loop trims such bytes and the copy reverses the order.
				// For example 0x80 becomes {0x80, 0x00}, then {0x80}; zero stays {0x00}.
				Byte[] bytes = ToBigInteger().ToByteArray();
				Int32 length = bytes.Length;
				while (length > 1 && bytes[length - 1] == 0)
				{
					length--;
				}
				Byte[] result = new Byte[length];
				for (Int32 index = 0; index < length; index++)
				{
					result[index] = bytes[length - 1 - index];
				}
				return result;
			}

			public LargeNumber ModPow(LargeNumber exponent, LargeNumber modulus)
			{
				return FromBigInteger(BigInteger.ModPow(ToBigInteger(), exponent.ToBigInteger(), modulus.ToBigInteger()));
			}

			public LargeNumber Gcd(LargeNumber other)
			{
				return FromBigInteger(BigInteger.GreatestCommonDivisor(ToBigInteger(), other.ToBigInteger()));
			}

			internal BigInteger ToBigInteger()
			{
				// The extra byte stays zero and becomes the most significant one, so BigInteger
				// always reads a non-negative value; without it, a top word of 0xFFFFFFFF would
				// read as negative.
				Byte[] bytes = new Byte[UsedLength * 4 + 1];
				for (uint index = 0; index < UsedLength; index++)
				{
					// BitConverter follows the machine's byte order, which matches BigInteger's
					// little-endian layout on little-endian machines.
					BitConverter.GetBytes(Words[index]).CopyTo(bytes, index * 4);
				}
				return new BigInteger(bytes);
			}

			internal static LargeNumber FromBigInteger(BigInteger value)
			{
				Byte[] bytes = value.ToByteArray();
				// The bytes are reversed to big-endian for the byte-array constructor, and may
				// keep ToByteArray's 0x00 sign byte.
				Array.Reverse(bytes);
				return new LargeNumber(bytes);
			}

			public static bool operator ==(LargeNumber left, LargeNumber right)
			{
				if (object.ReferenceEquals(left, right))
				{
					return true;
				}
				if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				{
					return false;
				}
				return NumberMath.Compare(left, right) == Sign.Zero;
			}

			public static bool operator !=(LargeNumber left, LargeNumber right)
			{
				return !(left == right);
			}

			public static bool operator ==(LargeNumber left, uint right)
			{
				// True only when the number fits in a single word, so the number must be
				// normalized first.
				return left.UsedLength == 1 && left.Words[0] == right;
			}

			public static bool operator !=(LargeNumber left, uint right)
			{
				return !(left == right);
			}

			public static bool operator >=(LargeNumber left, LargeNumber right)
			{
				return NumberMath.Compare(left, right) != Sign.Negative;
			}

			public static bool operator <=(LargeNumber left, LargeNumber right)
			{
				return NumberMath.Compare(left, right) != Sign.Positive;
			}

			public override bool Equals(object obj)
			{
				LargeNumber other = obj as LargeNumber;
				// Null or any other type gives false; otherwise the test is equality of value.
				return !object.ReferenceEquals(other, null) && this == other;
			}

			public override int GetHashCode()
			{
				// Equal values give equal BigIntegers, so the hash agrees with Equals.
				return ToBigInteger().GetHashCode();
			}
		}

		static class NumberMath
		{
			public static LargeNumber Add(LargeNumber left, LargeNumber right)
			{
				return LargeNumber.FromBigInteger(left.ToBigInteger() + right.ToBigInteger());
			}

			public static LargeNumber Subtract(LargeNumber left, LargeNumber right)
			{
				return LargeNumber.FromBigInteger(left.ToBigInteger() - right.ToBigInteger());
			}

			public static Sign Compare(LargeNumber left, LargeNumber right)
			{
				// BigInteger.Compare may return any negative or positive int; CompareTo(0) narrows
				// it to -1, 0 or 1.
				return (Sign)BigInteger.Compare(left.ToBigInteger(), right.ToBigInteger()).CompareTo(0);
			}

			public static uint ModuloWord(LargeNumber value, uint divisor)
			{
				return (uint)(value.ToBigInteger() % divisor);
			}

			public static LargeNumber DivideWord(LargeNumber value, uint divisor)
			{
				// BigInteger division truncates, so 7 divided by 2 gives 3; ModuloWord gives the
				// matching remainder 1.
				return LargeNumber.FromBigInteger(value.ToBigInteger() / divisor);
			}

			// Quotient and remainder.
			public static LargeNumber[] DivMod(LargeNumber value, LargeNumber divisor)
			{
				BigInteger remainder;
				// DivRem returns the quotient and puts the remainder in the out argument; a zero
				// divisor throws DivideByZeroException.
				BigInteger quotient = BigInteger.DivRem(value.ToBigInteger(), divisor.ToBigInteger(), out remainder);
				return new LargeNumber[] { LargeNumber.FromBigInteger(quotient), LargeNumber.FromBigInteger(remainder) };
			}

			// destination[destinationOffset..] = x[xOffset..xOffset+xLength) * y[yOffset..yOffset+yLength);
			// destination must hold xLength + yLength zeroed words from destinationOffset.
			public static void Multiply(uint[] x, uint xOffset, uint xLength, uint[] y, uint yOffset, uint yLength, uint[] destination, uint destinationOffset)
			{
				// This is schoolbook multiplication. Each word of x is multiplied across y and
				// added to what earlier rows left in destination, which is why the buffer must
				// start out zeroed.
				for (uint i = 0; i < xLength; i++)
				{
					ulong carry = 0;
					for (uint j = 0; j < yLength; j++)
					{
						// The sum is at most (2^32-1)^2 + 2(2^32-1) = 2^64-1, so it always fits in
						// the ulong.
						carry += (ulong)x[xOffset + i] * y[yOffset + j] + destination[destinationOffset + i + j];
						destination[destinationOffset + i + j] = (uint)carry;
						carry >>= 32;
					}
					// The final carry is assigned rather than added, because no earlier row has
					// written this word.
					destination[destinationOffset + i + yLength] = (uint)carry;
				}
			}

			public static LargeNumber MultiplyWord(LargeNumber value, uint factor)
			{
				return LargeNumber.FromBigInteger(value.ToBigInteger() * factor);
			}
		}
	}
}
