using System.Configuration;

namespace FennoRix.SettingsSectionTypes
{
    /// <summary>
    /// The user settings that the programs of the suite share.
    /// </summary>
    public sealed class PublicSettings : ApplicationSettingsBase
    {
        private static PublicSettings defaultInstance = (PublicSettings)Synchronized(new PublicSettings());

        public static PublicSettings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Chooses the Java bridge from the Java window itself rather than from the stored preference.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DynamicJava
        {
            get { return (bool)this["DynamicJava"]; }
            set { this["DynamicJava"] = value; }
        }
    }
}
