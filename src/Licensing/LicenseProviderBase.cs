/*
 * Picks the license provider for a security type. Only AAIntelliLock maps to one, and any other
 * value gives null, so callers must check before calling GetLicense.
 */
using FennoRix.Security;
using Licensing.Models;
using Licensing.Providers;

namespace Licensing
{
    internal abstract class LicenseProviderBase
    {
        public static LicenseProviderBase CreateProvider(AASecurityType securityType)
        {
            switch (securityType)
            {
                case AASecurityType.AAIntelliLock:
                    return new IntelliLockLicenseProvider();                    
            }

            return null;
        }

        public abstract LicenseInfo GetLicense();
    }
}
