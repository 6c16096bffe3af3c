using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using IntelliLock.Licensing;

namespace Licensing2
{
	internal partial class DecryptingLicenseProvider : LicenseProvider
	{
		internal delegate void eqNPCvkaO3meqfDpbO(object sender, ActivateCompletedEventArgs e);

		/// <summary>
		/// Digest algorithms of a PKCS#1 signature. SignDigest writes the MD2, MD4 and MD5 values
		/// into the DigestInfo, so they must stay 2, 4 and 5.
		/// </summary>
		internal enum HashAlgorithmId
		{
			Raw = 0,
			MD2 = 2,
			MD4 = 4,
			MD5 = 5,
			SHA1
		}

		/// <summary>
		/// A granted licence.
		/// </summary>
		private class GrantedLicense : License
		{
			private readonly string key;

			internal GrantedLicense(string c)
			{
				key = c;
			}

			public override string LicenseKey
			{
				get { return key; }
			}

			public override void Dispose()
			{
			}
		}

		static DecryptingLicenseProvider()
		{
			CacheLock = new object();
			ResourceLock = new object();
		}

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return e22xRDI8G(context, type, instance, allowExceptions, false, false, false, string.Empty, string.Empty, null, false, false, false);
		}

		/// <summary>
		/// The provider's one entry; non-null means granted or done. checkBlock asks whether block
		/// is a licence that verifies and loads; transformBlock puts the payload of a block that
		/// verifies into ChecksumHelper.ResultBytes; otherwise the licence file is checked, and
		/// deactivate or reactivate act on a licence that passed.
		/// </summary>
		internal License e22xRDI8G(LicenseContext c, Type e, object i, bool allowExceptions, bool o, bool deactivate, bool reactivate, string key, string ae, byte[] block, bool af, bool checkBlock, bool transformBlock)
		{
			LicenseSettings settings = new LicenseSettings();
			if (checkBlock)
			{
				if (block != null && settings.TryVerify(block) && settings.Load(block))
					return new GrantedLicense(string.Empty);
				return null;
			}
			if (transformBlock)
			{
				if (block == null || !settings.TryVerify(block))
					return null;
				int start = 4 + BitConverter.ToInt32(block, 0);
				byte[] payload = new byte[block.Length - start];
				Array.Copy(block, start, payload, 0, payload.Length);
				Verification.ChecksumHelper.ResultBytes = payload;
				return new GrantedLicense(string.Empty);
			}

			LicenseStatus status;
			string path = DataPath + LicenseFileName;
			if (string.IsNullOrEmpty(LicenseFileName) || !File.Exists(path))
			{
				status = LicenseStatus.LicenseFileNotFound;
			}
			else
			{
				byte[] data = File.ReadAllBytes(path);
				status = settings.TryVerify(data) && settings.Load(data) ? LicenseStatus.Licensed : LicenseStatus.InvalidSignature;
			}
			// Only a plain check records its status and throws: deactivation and reactivation set
			// the statuses themselves, from their result.
			bool plainCheck = !deactivate && !reactivate;
			if (plainCheck)
			{
				LicenseServices.License.GetInstance().ejRZYIFIb(status);
				LicenseServices.License.GetInstance().enRtH6Uke(status);
			}

			if (status != LicenseStatus.Licensed)
			{
				if (allowExceptions && plainCheck)
					throw new LicenseException(e, i);
				return null;
			}
			LicenseServices.License.GetInstance().SetLoadedLicense(LicenseLocation.HDD, settings.Properties);

			string confirmationCode = ComputeLicenseKey(true, true, true, true, true, true);
			if (deactivate)
				Activation.LicenseActivator.ResultText = string.IsNullOrEmpty(key) ? confirmationCode : key;
			if (reactivate && key != confirmationCode)
				return null;
			return new GrantedLicense(confirmationCode);
		}

		/// <summary>
		/// Shows the text in a modal message box.
		/// </summary>
		internal static void ShowMessage(string c)
		{
			MessageBox.Show(c);
		}

		/// <summary>
		/// Imports an RSA key given as XML; RSA.FromXmlString hands it on to ImportParameters.
		/// </summary>
		internal static RsaPkcs1Provider LoadKey(string c)
		{
			RsaPkcs1Provider provider = new RsaPkcs1Provider();
			provider.FromXmlString(c);
			return provider;
		}

		/// <summary>
		/// True when signature is key's PKCS#1 SHA-1 signature of data; any failure is false.
		/// </summary>
		internal static bool VerifyData(RsaPkcs1Provider c, byte[] data, byte[] signature)
		{
			try
			{
				byte[] digest = new SHA1CryptoServiceProvider().ComputeHash(data);
				return c.VerifyDigest(digest, signature, HashAlgorithmId.SHA1);
			}
			catch
			{
				return false;
			}
		}

		// Machine identifiers for ComputeLicenseKey: each is stable from call to call, and empty
		// where the machine has none.
		private static string GetIdentifier1()
		{
			return Environment.MachineName;
		}

		private static string GetIdentifier2()
		{
			return Environment.ProcessorCount.ToString();
		}

		private static string GetIdentifier3()
		{
			return Environment.SystemDirectory;
		}

		private static string GetIdentifier4()
		{
			return Environment.OSVersion.VersionString;
		}

		private static string GetIdentifier5()
		{
			return Environment.UserDomainName;
		}

		private static string GetIdentifier6()
		{
			return Environment.UserName;
		}
	}
}
