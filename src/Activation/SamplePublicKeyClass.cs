/*
 * Runs license deactivation and reactivation through DecryptingLicenseProvider.e22xRDI8G, whose
 * flag and string arguments choose the operation. Each change holds
 * DecryptingLicenseProvider.CacheLock for the whole sequence. Inside the lock it makes the
 * provider call and then gives one status to three setters on the License singleton. The
 * deactivation methods return ResultText, which they empty before the call.
 */
using Activation;

namespace Activation
{

	internal class LicenseActivator
	{
		/// <summary>
		/// Shared output of both deactivation methods: each one sets it to empty under the lock
		/// before the provider call and returns its value afterward.
		/// </summary>
		internal static string ResultText = string.Empty;

		/// <summary>
		/// Shows a decrypted message and returns false in every case.
		/// </summary>
		public static bool ShowUnlicensedMessage()
		{
			Licensing2.DecryptingLicenseProvider.ShowMessage(Loader.ResourceLoader.DecryptPayloadText(32898));
			return false;
		}

		public static bool ShowExpiredMessage()
		{
			Licensing2.DecryptingLicenseProvider.ShowMessage(Loader.ResourceLoader.DecryptPayloadText(33030));
			return false;
		}

		public static string Deactivate()
		{
			lock (Licensing2.DecryptingLicenseProvider.CacheLock)
			{
				ResultText = string.Empty;
				new Licensing2.DecryptingLicenseProvider().e22xRDI8G(null, System.Type.GetTypeFromHandle(ResourceLookup.RuntimeHandles.ResolveTypeHandle(33554534)), null, true, false, true, false, string.Empty, string.Empty, null, false, false, false);
				// The three setters get the same status whatever the provider call returned;
				// Deactivate never checks that result.
				LicenseServices.License.GetInstance().ejRZYIFIb(IntelliLock.Licensing.LicenseStatus.Deactivated);
				LicenseServices.License.GetInstance().eK68XydAA(IntelliLock.Licensing.LicenseStatus.Deactivated);
				LicenseServices.License.GetInstance().enRtH6Uke(IntelliLock.Licensing.LicenseStatus.Deactivated);
				return ResultText;
			}
		}

		/// <summary>
		/// Same as Deactivate, except the six flags are combined by ComputeLicenseKey. That result goes
		/// where Deactivate passes an empty string.
		/// </summary>
		public static string DeactivateWithFlags(bool c, bool e, bool i, bool o, bool ae, bool af)
		{
			lock (Licensing2.DecryptingLicenseProvider.CacheLock)
			{
				ResultText = string.Empty;
				new Licensing2.DecryptingLicenseProvider().e22xRDI8G(null, System.Type.GetTypeFromHandle(ResourceLookup.RuntimeHandles.ResolveTypeHandle(33554534)), null, true, false, true, false, Licensing2.DecryptingLicenseProvider.ComputeLicenseKey(c, e, i, o, ae, af), string.Empty, null, false, false, false);
				LicenseServices.License.GetInstance().ejRZYIFIb(IntelliLock.Licensing.LicenseStatus.Deactivated);
				LicenseServices.License.GetInstance().eK68XydAA(IntelliLock.Licensing.LicenseStatus.Deactivated);
				LicenseServices.License.GetInstance().enRtH6Uke(IntelliLock.Licensing.LicenseStatus.Deactivated);
				return ResultText;
			}
		}

		public static bool Reactivate(string c)
		{
			lock (Licensing2.DecryptingLicenseProvider.CacheLock)
			{
				// Unlike the deactivation calls, the sixth flag is false, the seventh is true and
				// c is the key. Only a non-null result sets the three statuses to Reactivated and
				// returns true. Otherwise nothing is set and the result is false.
				if (new Licensing2.DecryptingLicenseProvider().e22xRDI8G(null, System.Type.GetTypeFromHandle(ResourceLookup.RuntimeHandles.ResolveTypeHandle(33554534)), null, true, false, false, true, c, string.Empty, null, false, false, false) != null)
				{
					LicenseServices.License.GetInstance().ejRZYIFIb(IntelliLock.Licensing.LicenseStatus.Reactivated);
					LicenseServices.License.GetInstance().eK68XydAA(IntelliLock.Licensing.LicenseStatus.Reactivated);
					LicenseServices.License.GetInstance().enRtH6Uke(IntelliLock.Licensing.LicenseStatus.Reactivated);
					return true;
				}
				return false;
			}
		}

	}
}

internal class NameIndex
{
	internal static System.Collections.Generic.Dictionary<string, int> Ordinals;
}
