using System.Configuration;

namespace Garvatec.Windows.Local {
    /// <summary>
    /// User preferences for the Garvatec Local Taskbar Viewer
    /// </summary>
    public class ViewerSettings : ApplicationSettingsBase {
        /// <summary>
        /// Display a notification when a new local session is created.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool ShowNewSessionDesktopAlert {
            // The string keys must match the property names; ApplicationSettingsBase stores the
            // value per user and returns the default until Save is called.
            get { return (bool)this["ShowNewSessionDesktopAlert"]; }
            set { this["ShowNewSessionDesktopAlert"] = value; }
        }

        /// <summary>
        /// Controls whether the "live session streaming service" is running.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool EnableLiveSessionServer {
            // Defaults to true for a user who has never saved settings.
            get { return (bool)this["EnableLiveSessionServer"]; }
            set { this["EnableLiveSessionServer"] = value; }
        }

        /// <summary>
        /// Indicates whether the user has ever seen at least one session.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool HaveEverSeenASession {
            // Starts false for every user until something sets it and saves.
            get { return (bool)this["HaveEverSeenASession"]; }
            set { this["HaveEverSeenASession"] = value; }
        }
    }
}
