using System.Configuration;
using System.Drawing;

namespace TelroVex.Properties
{
    /// <summary>
    /// The program's user settings (size and place of the block insert window), kept per user
    /// by the framework's settings store between sessions, in the shape Visual Studio generates.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1024, 650")]
        public Size InsertBlocksSize
        {
            get { return (Size)this["InsertBlocksSize"]; }
            set { this["InsertBlocksSize"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Point InsertBlocksLocation
        {
            get { return (Point)this["InsertBlocksLocation"]; }
            set { this["InsertBlocksLocation"] = value; }
        }
    }
}
