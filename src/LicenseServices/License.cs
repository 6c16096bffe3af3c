using System;
using System.Collections;
using IntelliLock.Licensing;

namespace LicenseServices
{
    /// <summary>
    /// The licence store: what the last licence check found. One instance per process.
    /// </summary>
    internal class License
    {
        private static readonly License instance = new License();

        private LicenseStatus licenseStatus = LicenseStatus.NotChecked;
        private LicenseStatus externalAssemblyStatus = LicenseStatus.NotChecked;
        private LicenseStatus hddStatus = LicenseStatus.NotChecked;
        private LicenseLocation location = LicenseLocation.Inbuilt;
        private SortedList additionalInformation = new SortedList();

        internal static License GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Records the licence status.
        /// </summary>
        internal void ejRZYIFIb(LicenseStatus status)
        {
            licenseStatus = status;
        }

        /// <summary>
        /// Records the status of a licence found in an external assembly.
        /// </summary>
        internal void eK68XydAA(LicenseStatus status)
        {
            externalAssemblyStatus = status;
        }

        /// <summary>
        /// Records the status of the licence file (HDD).
        /// </summary>
        internal void enRtH6Uke(LicenseStatus status)
        {
            hddStatus = status;
        }

        /// <summary>
        /// The licence status.
        /// </summary>
        internal LicenseStatus e7QNuYQLn()
        {
            return licenseStatus;
        }

        /// <summary>
        /// Where the licence was found.
        /// </summary>
        internal LicenseLocation eUvSj5YBi()
        {
            return location;
        }

        /// <summary>
        /// Records a loaded licence: where it was found and its own key/values.
        /// </summary>
        internal void SetLoadedLicense(LicenseLocation licenseLocation, IDictionary properties)
        {
            location = licenseLocation;
            additionalInformation = new SortedList(properties);
        }

        /// <summary>
        /// The licence's own key/values; empty without a licence.
        /// </summary>
        internal SortedList GetAdditionalInformation()
        {
            return additionalInformation;
        }

        internal bool IsSubscriptionType()
        {
            return Convert.ToBoolean(additionalInformation["SubscriptionType"] ?? false);
        }

        internal bool IsPerpetualType()
        {
            return Convert.ToBoolean(additionalInformation["PerpetualType"] ?? false);
        }

        internal int GetSubscriptionDurationInMonths()
        {
            return Convert.ToInt32(additionalInformation["SubscriptionDurationInMonths"] ?? 0);
        }

        internal DateTime GetSubscriptionEndDate()
        {
            return Convert.ToDateTime(additionalInformation["SubscriptionEndDate"] ?? default(DateTime));
        }
    }
}
