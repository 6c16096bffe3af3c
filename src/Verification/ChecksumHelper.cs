/*
 * Runs byte-array checks and transforms through DecryptingLicenseProvider.e22xRDI8G under its
 * CacheLock, with the last two flags choosing which. It also hashes one decrypted text with MD5.
 */
using System.Security.Cryptography;
using Activation;

namespace Verification
{
	internal class ChecksumHelper
	{
		internal static byte[] ResultBytes = new byte[0];

		public static bool IsValid(byte[] c)
		{
			lock (Licensing2.DecryptingLicenseProvider.CacheLock)
			{
				// Any non-null result counts as valid.
				if (new Licensing2.DecryptingLicenseProvider().e22xRDI8G(null, System.Type.GetTypeFromHandle(ResourceLookup.RuntimeHandles.ResolveTypeHandle(33554534)), null, true, false, false, false, string.Empty, string.Empty, c, false, true, false) != null)
				{
					return true;
				}
				return false;
			}
		}

		public static byte[] TransformBytes(byte[] c)
		{
			// Cleared before the lock is taken, so if the call writes nothing the result is an
			// empty array.
			ResultBytes = new byte[0];
			lock (Licensing2.DecryptingLicenseProvider.CacheLock)
			{
				new Licensing2.DecryptingLicenseProvider().e22xRDI8G(null, System.Type.GetTypeFromHandle(ResourceLookup.RuntimeHandles.ResolveTypeHandle(33554534)), null, true, false, false, false, string.Empty, string.Empty, c, false, false, true);
			}
			return ResultBytes;
		}


		public static byte[] ComputeMd5Hash()
		{
			// Hashes the UTF-16 bytes of the decrypted text into a 16-byte digest.
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(Loader.ResourceLoader.DecryptPayloadText(33162)));
			return hash;
		}

	}
}
