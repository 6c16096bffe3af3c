using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;
using System.Security.Cryptography;
using FennoRix.ROI;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Security.Principal;

namespace IntelliLock
{
    namespace Licensing
    {
        #region LicenseStatus
        /// <summary>
        /// License status codes 
        /// </summary>
        internal enum LicenseStatus
        {
            /// <summary>
            /// Status is not checked yet
            /// </summary>
            NotChecked,
            /// <summary>
            /// License is validated
            /// </summary>
            Licensed,
            /// <summary>
            /// Alteast one of the trialkeys is stored in the registry
            /// </summary>
            EvaluationMode,
            /// <summary>
            /// All trail keys in the registry are expired.
            /// </summary>
            EvaluationExpired,
            /// <summary>
            /// License file is not found.
            /// </summary>
            LicenseFileNotFound,
            /// <summary>
            /// Hardware atributes in the license is not matching.
            /// </summary>
            HardwareNotMatched,
            /// <summary>
            /// The file signature of license or IntelliLock module is invalid
            /// </summary>
            InvalidSignature,
            /// <summary>
            /// License is not validated from the server.
            /// </summary>
            ServerValidationFailed,
            /// <summary>
            /// License is successfully deactivated from the activation server
            /// </summary>
            Deactivated,
            /// <summary>
            /// License is re-activated from the deactivated state
            /// </summary>
            Reactivated,
            /// <summary>
            /// Your Floating License is currently exceed the allowed throughput (check license information)
            /// </summary>
            FloatingLicenseUserExceeded,
            /// <summary>
            /// Error response from License Server.
            /// (This indicates an internal server error other than an exceeded license count)
            /// </summary>
            FloatingLicenseServerError
        }
        #endregion

        #region LicenseLocation
        /// <summary>
        /// Where the licence is kept. Inbuilt is 0, ExternalAssembly 1 and HDD 2, so reordering
        /// changes any stored value.
        /// </summary>
        internal enum LicenseLocation
        {
            Inbuilt,
            ExternalAssembly,
            HDD
        }
        #endregion
    }
}
