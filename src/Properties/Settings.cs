/*
 * Stores per-user settings through ApplicationSettingsBase. Each property reads and writes the
 * indexer entry of its own name, and gives its DefaultSettingValue until a value is set. Default
 * is one synchronized instance shared by the whole program.
 */
using System.Configuration;

namespace Unicode_Converter.Properties
{
    /// <summary>
    /// User settings: the default Unicode output fonts, the Garbage cleanup flag and the saved
    /// licence key.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Changes made through Default stay in memory until Save is called, and Reload drops
        /// unsaved changes; GetFontsTests relies on Reload for this.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("Nirmala UI")]
        public string DevD
        {
            get => (string)this["DevD"];
            set => this["DevD"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("Nirmala UI")]
        public string GujD
        {
            get => (string)this["GujD"];
            set => this["GujD"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Garbage
        {
            // The default text "False" is parsed to the bool false when the value is first read.
            get => (bool)this["Garbage"];
            set => this["Garbage"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LicenseKey
        {
            get => (string)this["LicenseKey"];
            set => this["LicenseKey"] = value;
        }
    }
}
