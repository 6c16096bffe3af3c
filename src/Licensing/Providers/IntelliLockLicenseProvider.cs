/*
 * Builds a LicenseInfo from the additional information of the License singleton, starting from
 * defaults and replacing them with parsed values from the known keys.
 */
using System;
using System.Collections.Generic;
using Licensing.Models;
using FennoRix;

namespace Licensing.Providers
{
    class IntelliLockLicenseProvider : LicenseProviderBase
    {
        public override LicenseInfo GetLicense()
        {
            // These defaults stay wherever a key is missing or parsing stops early.
            bool severity = true;
            bool showClock = false;
            int usageCount = 1;
            string callHome = string.Empty;

            CertificateTypes certificateType = CertificateTypes.Server;
            ProductTypes productType = ProductTypes.TAS;
            PlayerTypes playerType = PlayerTypes.NONE;

            Dictionary<string, string> additionalInfo = new Dictionary<string, string>();

            // Copies entries by index into a dictionary; a repeated key would make Add throw here,
            // outside the try below.
            for (int i = 0; i < LicenseServices.License.GetInstance().GetAdditionalInformation().Count; i++)
            {
                string key = LicenseServices.License.GetInstance().GetAdditionalInformation().GetKey(i).ToString();
                string value = LicenseServices.License.GetInstance().GetAdditionalInformation().GetByIndex(i).ToString();
                additionalInfo.Add(key, value);
            }

            // Steps run in order until one throws: when LicenseProductType fails to parse,
            // certificateType keeps its parsed value and every later field keeps its default. A
            // missing LicenseCertificateType throws KeyNotFoundException at once.
            try
            {
                certificateType = (CertificateTypes)Enum.Parse(typeof(CertificateTypes), additionalInfo["LicenseCertificateType"]);
                productType = (ProductTypes)Enum.Parse(typeof(ProductTypes), additionalInfo["LicenseProductType"]);
                if (additionalInfo.ContainsKey("LicensePlayerType"))
                    playerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), additionalInfo["LicensePlayerType"]);
                else
                    playerType = PlayerTypes.NONE;

                // Convert.ToBoolean accepts "True" or "false" in any case, but "1" throws and
                // skips the fields below.
                if (additionalInfo.ContainsKey("LicenseShowClock"))
                    showClock = Convert.ToBoolean((additionalInfo["LicenseShowClock"]));
                if (additionalInfo.ContainsKey("LicenseSeverity"))
                    severity = Convert.ToBoolean((additionalInfo["LicenseSeverity"]));
                if (additionalInfo.ContainsKey("UsageCount"))
                    usageCount = Convert.ToInt32((additionalInfo["UsageCount"]));
                if (additionalInfo.ContainsKey("CallHome"))
                    callHome = additionalInfo["CallHome"];
            }
            catch (Exception) { }
            // showClock goes in as the second argument, which LicenseInfo stores as IsTrial.
            return new LicenseInfo(severity, showClock, certificateType, productType, playerType, usageCount, callHome);
        }
    }
}
