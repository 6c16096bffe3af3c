/*
 * Keeps a license snapshot in readonly fields, filled once by the constructor from its arguments
 * and from the License singleton.
 */
using System;
using FennoRix;

namespace Licensing.Models
{
    class LicenseInfo
    {
        public readonly bool IsActive;
        public readonly bool IsTrial;
        public readonly int Quantity;
        public readonly string Customer;
        public readonly bool IsSubscriptionType;
        public readonly bool IsLocked;
        public readonly int DaysRemaining;
        public readonly DateTime ExpiryDate;
        public readonly CertificateTypes CertificateType;
        public readonly ProductTypes ProductType;
        public readonly PlayerTypes PlayerType;

        /// <summary>
        /// The arguments go by position, not by name: severity becomes IsActive, showKeyboard
        /// IsTrial, usageCount Quantity and callHome Customer.
        /// </summary>
        public LicenseInfo(bool severity, bool showKeyboard, CertificateTypes certificateType, ProductTypes productType, PlayerTypes playerType, int usageCount, string callHome)
        {
            IsTrial = showKeyboard;
            IsActive = severity;
            CertificateType = certificateType;
            ProductType = productType;
            PlayerType = playerType;
            Quantity = usageCount;
            Customer = callHome;
            // These four values are read when the object is built, so later changes in the License
            // instance do not reach them; DaysRemaining holds what GetSubscriptionDurationInMonths
            // returns.
            IsSubscriptionType = LicenseServices.License.GetInstance().IsSubscriptionType();
            IsLocked = LicenseServices.License.GetInstance().IsPerpetualType();
            DaysRemaining = LicenseServices.License.GetInstance().GetSubscriptionDurationInMonths();
            ExpiryDate = LicenseServices.License.GetInstance().GetSubscriptionEndDate();
        }
    }
}
