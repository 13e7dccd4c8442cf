using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Garvatec.Monitor;
using Garvatec.Windows.UI;

using Loupe.Extensibility.Data;

namespace Garvatec.Windows.Local {
    /// <summary>
    /// Manages the system tray icon and notification for Garvatec Viewer Taskbar Monitor.
    /// </summary>
    public class ViewerTrayManager : IDisposable {
        internal const string LogCategory = "Loupe.User Interface";

        private const string DefaultNotifyText = "Loupe Viewer";

        private readonly SynchronizationContext m_Context;

        private readonly IContainer m_Components;
        private readonly ViewerSettings m_UserPreferences;

        private readonly NotifyIcon m_NotifyIcon;
        private readonly ContextMenuStrip m_ContextMenu;
        private readonly ToolStripMenuItem m_ShowDesktopAlerts;
        private readonly ToolStripMenuItem m_DisplayForm;
        private readonly ToolStripMenuItem m_ExitApplication;
        private readonly ToolStripMenuItem m_AboutForm;

        private readonly object m_Lock = new object();

        private bool m_DisplayNotifications;
        private bool m_NotificationEventsRegistered;
        private EventHandler? m_CurrentBallonDelegate;

        private bool m_IsVisible;
        private bool m_Initialized;

        /// <summary>
        /// Constructs a new system tray manager.
        /// </summary>
        public ViewerTrayManager() {
            // Must be built on the UI thread after the message loop starts. A plain
            // SynchronizationContext posts to the thread pool, so marshaled work would then run
            // off the UI thread.
            m_Context = SynchronizationContext.Current;
            if (m_Context == null) {
                m_Context = new SynchronizationContext();
            }

            m_Components = new Container();
            // Owned by m_Components, so Dispose removes the icon from the tray.
            m_NotifyIcon = new NotifyIcon(m_Components);
            m_NotifyIcon.Icon = Properties.Resources.Loupe;
            m_NotifyIcon.Text = DefaultNotifyText;
            m_NotifyIcon.Visible = true;
            m_NotifyIcon.BalloonTipClicked += NotifyIcon_BallonTipClicked;
            m_NotifyIcon.DoubleClick += NotifyIcon_DoubleClick;

            m_ContextMenu = new ContextMenuStrip();
            m_ShowDesktopAlerts = new ToolStripMenuItem();
            m_DisplayForm = new ToolStripMenuItem();
            m_AboutForm = new ToolStripMenuItem();
            m_ExitApplication = new ToolStripMenuItem();

            //setup the user preferences.
            m_UserPreferences = new ViewerSettings();

            m_ContextMenu.Opening += ContextMenu_Opening;

            m_ShowDesktopAlerts.Text = "Show New Session Alerts";
            // CheckOnClick flips Checked before Click fires, so ShowDesktopAlerts_Click sees the
            // new state.
            m_ShowDesktopAlerts.CheckOnClick = true;
            m_ShowDesktopAlerts.Click += ShowDesktopAlerts_Click;
            m_ContextMenu.Items.Add(m_ShowDesktopAlerts);
            m_ContextMenu.Items.Add(new ToolStripSeparator());

            m_DisplayForm.Text = "Open...";
            // Bold marks the default action, which matches what double-clicking the icon does.
            m_DisplayForm.Font = new Font(m_DisplayForm.Font, FontStyle.Bold);
            m_DisplayForm.Click += DisplayForm_Click;
            m_ContextMenu.Items.Add(m_DisplayForm);

            m_AboutForm.Text = "About Loupe Viewer";
            m_AboutForm.Click += AboutForm_Click;
            m_ContextMenu.Items.Add(m_AboutForm);

            m_ContextMenu.Items.Add(new ToolStripSeparator());
            m_ExitApplication.Text = "Exit";
            m_ExitApplication.Click += ExitApplication_Click;
            m_ContextMenu.Items.Add(m_ExitApplication);

            FormTools.ApplyOSFont(m_ContextMenu);

            m_NotifyIcon.ContextMenuStrip = m_ContextMenu;

            m_IsVisible = true;
        }

        /// <summary>
        /// Returns the syncronization context for this instance.
        /// </summary>
        internal SynchronizationContext SynchronizationContext {
            get { return m_Context; }
        }

        /// <summary>
        /// Displays a Windows notification over the system tray icon.
        /// </summary>
        public void DisplayNotification(string title, string message, EventHandler clickHandler) {
            // Messages of 64 characters or more are cut to 63; an 80-character message keeps its
            // first 63.
            string messageText = (message.Length >= 64 ? message.Substring(0, 63) : message);

            m_NotifyIcon.ShowBalloonTip(5, title, messageText, ToolTipIcon.None);
            // Each call replaces the handler, so clicking any balloon runs the handler of the
            // latest notification.
            m_CurrentBallonDelegate = clickHandler;
        }

        /// <summary>
        /// Disposes of the allocated resources for this instance.
        /// </summary>
        public void Dispose() {
            // The menu goes first: disposing its items may measure their text with the bold font.
            m_ContextMenu.Dispose();
            m_DisplayForm.Font.Dispose();
            m_Components.Dispose();
        }

        /// <summary>
        /// Indicates whether balloon notifications should be displayed
        /// for events.  Events are only displayed when the UI is not focused.
        /// </summary>
        public bool DisplayNotifications {
            // The read is unlocked; a bool read cannot tear.
            get {
                return m_DisplayNotifications;
            }
            set {
                lock (m_Lock) {
                    // Only real changes reach SetDisplayNotifications, so repeated activations do
                    // not flood the log. Re-entering m_Lock there is allowed because Monitor locks
                    // are reentrant.
                    if (value != m_DisplayNotifications) {
                        SetDisplayNotifications(value);
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether the user wants an alert when a new local session starts.
        /// </summary>
        public bool ShowNewSessionAlerts {
            get { return m_UserPreferences.ShowNewSessionDesktopAlert; }
        }

        #region Event Declarations.

        /// <summary>
        /// Raised when the user selects the application's About option.
        /// </summary>
        public event EventHandler DisplayAboutForm;

        /// <summary>
        /// Raised when the main form should be displayed.
        /// </summary>
        public event EventHandler DisplayMainForm;

        /// <summary>
        /// Raised when the user selects the application's exit option.
        /// </summary>
        public event EventHandler ExitApplication;

        /// <summary>
        /// Raised when the user changes their product preferences.
        /// </summary>
        public event EventHandler PreferencesChanged;
        #endregion

        #region Event Dispatchers.

        /// <summary>
        /// Fires the DisplayAboutForm event.
        /// </summary>
        protected void OnDisplayAboutForm() {
            DisplayAboutForm?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Fires the DisplayMainForm event.
        /// </summary>
        protected void OnDisplayMainForm() {
            DisplayMainForm?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Fires the ExitApplication event.
        /// </summary>
        protected void OnExitApplication() {
            ExitApplication?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Fires the PreferencesChanged event.
        /// </summary>
        protected void OnPreferencesChanged() {
            PreferencesChanged?.Invoke(this, new EventArgs());
        }

        #endregion

        //================================= PRIVATE METHODS =========================================

        #region Utility Methods.

        /// <summary>
        /// Internal set notification enabled, with proper locking.
        /// </summary>
        private void SetDisplayNotifications(bool value) {
            lock (m_Lock) {
                m_DisplayNotifications = value;

                if (!m_DisplayNotifications) {
                    Log.Write(LogMessageSeverity.Verbose, LogCategory, "Disabling system tray event notifications", null);
                }
                else {
                    Log.Write(LogMessageSeverity.Verbose, LogCategory, "Enabling system tray event notifications", null);
                }
            }
        }
        #endregion

        #region Event Handlers.

        /// <summary>
        /// Handles the click event of the About context menu item.
        /// </summary>.
        private void AboutForm_Click(object sender, EventArgs e) {
            // raise the event to the listener(s)...
            OnDisplayAboutForm();
        }

        /// <summary>
        /// Handles the Opening event of the context menu.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e) {
            if (m_UserPreferences != null) {
                //sync the checkbox up with the state in preferences.
                m_ShowDesktopAlerts.Checked = m_UserPreferences.ShowNewSessionDesktopAlert;
            }
        }

        /// <summary>
        /// Handles the click event of the display form context menu item.
        /// </summary>
        private void DisplayForm_Click(object sender, EventArgs e) {
            OnDisplayMainForm();
        }

        /// <summary>
        /// Handles the click event of the exit application context menu item.
        /// </summary>
        private void ExitApplication_Click(object sender, EventArgs e) {
            OnExitApplication();
        }

        /// <summary>
        /// Handles the click event of the tray icon balloon tip.
        /// </summary>
        private void NotifyIcon_BallonTipClicked(object sender, EventArgs e) {
            // Copied to a local so a concurrent DisplayNotification cannot swap the handler
            // between the check and the call.
            EventHandler? balloonClicked = m_CurrentBallonDelegate;
            if (balloonClicked != null) {
                balloonClicked(sender, e);
            }
        }

        /// <summary>
        /// Handles the double click event of the tray icon.
        /// </summary>
        private void NotifyIcon_DoubleClick(object sender, EventArgs e) {
            OnDisplayMainForm();
        }

        /// <summary>
        /// Handles the click event for the desktop alerts context menu item
        /// </summary>
        private void ShowDesktopAlerts_Click(object sender, EventArgs e) {
            if (m_UserPreferences != null) {
                bool value = m_UserPreferences.ShowNewSessionDesktopAlert;

                // The preference is saved and PreferencesChanged raised only when the new check
                // state differs from the stored value.
                if (value != m_ShowDesktopAlerts.Checked) {
                    m_UserPreferences.ShowNewSessionDesktopAlert = m_ShowDesktopAlerts.Checked;
                    m_UserPreferences.Save();

                    OnPreferencesChanged();
                }
            }
        }
        #endregion
    }
}
