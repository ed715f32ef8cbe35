/*
 * Holds the program's user settings in one shared instance that callers reach through Default.
 * Each property reads and writes the base class indexer under its own name. Until a value is
 * stored, that value comes from the DefaultSettingValue string, converted to the property's type.
 * Because every setting is user-scoped, changed values persist per user once Save() is called.
 */
namespace PhotoLite.Properties
{
    using System.Collections.Specialized;
    using System.Configuration;

    /// <summary>
    /// The program's user settings, kept in the user's user.config and written by Save().
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized. Every
        /// caller that goes through Default shares this one object, so edits bound in the settings
        /// control are seen by the rest of the program.
        /// </summary>
        private static Settings defaultInstance = (Settings)ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string InputDirectory
        {
            // The indexer key must match the property name exactly, because
            // ApplicationSettingsBase looks the setting up by that name. A mismatch throws
            // SettingsPropertyNotFoundException instead of returning a value.
            get { return (string)this["InputDirectory"]; }
            set { this["InputDirectory"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string OutputDirectory
        {
            get { return (string)this["OutputDirectory"]; }
            set { this["OutputDirectory"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseInputDirectoryAsOutputDirectory
        {
            get { return (bool)this["UseInputDirectoryAsOutputDirectory"]; }
            set { this["UseInputDirectoryAsOutputDirectory"] = value; }
        }

        /// <summary>
        /// The default is in the file dialog Filter format, a description and its
        /// semicolon-separated patterns joined by '|'. A stored value must keep that pairing.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Pictures (*.jpg;*.jpeg;*.tif;*.tiff;*.bmp;*.png)|*.jpg;*.jpeg;*.tif;*.tiff;*.bmp;*.png")]
        public string ImageFileFilter
        {
            get { return (string)this["ImageFileFilter"]; }
            set { this["ImageFileFilter"] = value; }
        }

        /// <summary>
        /// The default string is the XML serialization of a StringCollection holding the single
        /// entry "jpg", which the settings system deserializes on first read.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>jpg</string>\r\n</ArrayOfString>")]
        public StringCollection OutputPictureTypes
        {
            get { return (StringCollection)this["OutputPictureTypes"]; }
            set { this["OutputPictureTypes"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SelectedPictureFormat
        {
            get { return (int)this["SelectedPictureFormat"]; }
            set { this["SelectedPictureFormat"] = value; }
        }

        /// <summary>
        /// The default is 90. As a uint it cannot be negative, but nothing here limits it from
        /// above.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("90")]
        public uint JPEGQuality
        {
            get { return (uint)this["JPEGQuality"]; }
            set { this["JPEGQuality"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoUpdate
        {
            get { return (bool)this["AutoUpdate"]; }
            set { this["AutoUpdate"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool StartWindowMaximized
        {
            get { return (bool)this["StartWindowMaximized"]; }
            set { this["StartWindowMaximized"] = value; }
        }

        /// <summary>
        /// Where the update check reads the newest version number (a file or http URL); empty
        /// until it is pointed at an update source.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UpdateUrl
        {
            // Both update checks read this value. CheckUpdateAsync reads it once on the calling
            // thread before its thread starts, so a change made during a running check does not
            // affect that check.
            get { return (string)this["UpdateUrl"]; }
            set { this["UpdateUrl"] = value; }
        }
    }
}
