/*
 * Shows the local sessions list in a grid, or an empty-state panel when there are none, and opens
 * the sessions the user picks through the viewer context's session manager. Initialize must be
 * called before the form loads, because OnLoad, DisplaySessionsContentPanel and ActionSessionsOpen
 * all read m_Context. OnLoad takes the live client from that context, subscribes to its session
 * list and to Application.Idle, and OnClosed undoes both. Each list addition or reset re-runs the
 * panel choice, while the idle handler asks the client to refresh whenever the form is visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvatec.Monitor;
using Garvatec.Windows.Local.Properties;
using Garvatec.Windows.UI;
using Loupe.Extensibility.Data;
using LogMessageSeverity = Loupe.Extensibility.Data.LogMessageSeverity;
using Garvatec.Server.Client;
using ListViewItem = System.Windows.Forms.ListViewItem;

namespace Garvatec.Windows.Local
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Category under which this form writes its log messages, such as the preference-load
        /// warning in OnLoad.
        /// </summary>
        private const string LogCategory = "Loupe.Viewer";

        /// <summary>
        /// Created in OnLoad and left null if that fails, so Restore checks it before reading the
        /// saved maximized state; disposed in ReleaseManagedResources.
        /// </summary>
        private FormUserPreferences m_UserPreferences;

        /// <summary>
        /// Holds the persisted HaveEverSeenASession flag, which decides whether the video button
        /// stays visible on an empty list.
        /// </summary>
        private ViewerSettings m_ViewerSettings;
        /// <summary>
        /// Set only by Initialize; stays null until then, so nothing that reads it may run first.
        /// </summary>
        private ViewerContext m_Context;
        /// <summary>
        /// Null before OnLoad and after OnClosed, which is why OnRefreshData checks it before use.
        /// </summary>
        private LiveSessionsClient m_LiveSessionsClient;

        #region Constructors and Core Form Methods 

        /// <summary>
        /// Create a new MainWindow.
        /// </summary>
        public MainWindow() : base()
        {
            m_ViewerSettings = new ViewerSettings();

            InitializeComponent();
            var renderer = new ToolStripProfessionalRenderer();
            renderer.ColorTable.UseSystemColors = true;
            mainToolStrip.Renderer = renderer;
            this.Icon = Resources.Loupe;
            // Both panels start hidden; DisplaySessionsContentPanel later makes exactly one of
            // them visible.
            sessionsListGrid.Dock = DockStyle.Fill;  // all siblings have to have Dock = Fill 
            sessionsListGrid.Visible = false;
            noSessionsFoundPanel.Dock = DockStyle.Fill;
            noSessionsFoundPanel.Visible = false;

            // Opening from the grid reaches ActionSessionsOpen directly, the same path the toolbar
            // button uses.
            sessionsListGrid.SessionsOpen += SessionsListGridOnSessionsOpen;
        }

        #endregion //ConstructorsAndCoreForm

        #region Public Methods

        /// <summary>
        /// Changes the window state only when minimized: it goes back to maximized if the
        /// preferences record that, and to normal otherwise. Activate runs in every case, so an
        /// already open window is brought forward.
        /// </summary>
        public void Restore()
        {
            if(WindowState == FormWindowState.Minimized)
            {
                if(m_UserPreferences != null)
                {
                    WindowState = m_UserPreferences.MainWindowMaximized ? FormWindowState.Maximized : FormWindowState.Normal;
                }
                else
                {
                    WindowState = FormWindowState.Normal;
                }
            }

            Activate();
        }

        public void Initialize(ViewerContext context)
        {
            m_Context = context;
        }

        #endregion //PublicMethods

        #region Protected Methods

        protected override void OnLoad(EventArgs e)
        {
            //Initialize form user preferences
            try
            {
                // A failure here is logged and swallowed, so the form still loads, just without
                // saved preferences.
                m_UserPreferences = new FormUserPreferences(this, true, null);
            }
            catch(Exception ex)
            {
                Log.Write(LogMessageSeverity.Warning, LogWriteMode.WaitForCommit, ex, LogCategory, "Exception forming user preferences.", null);

            }

            //and now that we have our data to look at, populate them in our forms.
            base.OnLoad(e);


            m_LiveSessionsClient = m_Context.LocalSessionsManager.LiveClient;
            // The form is handed to the client as its sync object and cleared again in OnClosed.
            m_LiveSessionsClient.SyncObject = this;
            m_LiveSessionsClient.Sessions.ListChanged += SessionsOnListChanged;

            sessionsListGrid.Sessions = m_Context.LocalSessionsManager.Sessions;
            // Refresh first, then choose which panel to show from the session count as it stands
            // now.
            CheckRefreshData();
            DisplaySessionsContentPanel();
            // Idle fires each time the message queue empties, so the refresh in CheckRefreshData
            // is polled repeatedly for as long as the form stays subscribed.
            Application.Idle += ApplicationOnIdle;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Idle is a static event and would otherwise keep this closed form referenced and keep
            // calling into it.
            Application.Idle -= ApplicationOnIdle;

            if(m_LiveSessionsClient != null)
            {
                m_LiveSessionsClient.SyncObject = null;
                m_LiveSessionsClient.Sessions.ListChanged -= SessionsOnListChanged;
                m_LiveSessionsClient = null;
            }

            sessionsListGrid.Sessions = null;
        }

        #endregion //Protected Methods

        #region Private Methods

        private void OnRefreshData()
        {
            // With no client, or a disconnected one, this does nothing; it never tries to connect.
            if (m_LiveSessionsClient != null && m_LiveSessionsClient.IsConnected)
            {
                m_LiveSessionsClient.Refresh();
            }
        }

        private void CheckRefreshData()
        {
            if (!this.Visible)
            {
                return;
            }

            OnRefreshData();
        }

        /// <summary>
        /// Example: with zero sessions and a saved flag of true, the grid hides, the empty panel
        /// shows, Open Session is disabled and the video button is hidden. The first time the count
        /// is above zero, the flag is set and saved once. Open Session is never enabled here; only
        /// a non-empty selection enables it.
        /// </summary>
        private void DisplaySessionsContentPanel()
        {
            bool hasItems = m_Context.LocalSessionsManager.Sessions.Count > 0;

            if (hasItems)
            {
                sessionsListGrid.Visible = true;
                noSessionsFoundPanel.Visible = false;

                if (m_ViewerSettings.HaveEverSeenASession == false)
                {
                    m_ViewerSettings.HaveEverSeenASession = true;
                    m_ViewerSettings.Save();
                }
            }
            else
            {
                sessionsListGrid.Visible = false;
                noSessionsFoundPanel.Visible = true;
                openSessionButton.Enabled = false;

                if (m_ViewerSettings.HaveEverSeenASession)
                {
                    btnViewSiteVideo.Visible = false;
                }
            }
        }

        /// <summary>
        /// Reached only from Dispose(true).
        /// </summary>
        private void ReleaseManagedResources()
        {
            //Dispose managed objects that live for the lifetime of the viewer.

            if (m_UserPreferences != null)
            {
                m_UserPreferences.Dispose();
                m_UserPreferences = null;
            }
        }
        #endregion //PrivateMethods

        #region Actions
        private void ActionApplicationExit()
        {
            // Ends the message loop of the UI thread, which closes every window on it, not just
            // this form.
            Application.ExitThread();
        }

        private void ActionShowHelp()
        {
            Log.DisplayWebPage("support.aspx");
        }

        private void ActionDownloadLoupe()
        {
            const string url = "http://www.vendor.example/Support/Loupe/Latest_Version";

            // If starting the browser throws, the user is shown the address to open by hand
            // instead of seeing an error.
            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {
                MessageBox.Show("Sorry, we couldn't directly open the web page on your system.  If you'd like, open a browser and go to:\r\n" + url,
                                "Unable to open web browser", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ActionHelpGettingStarted()
        {
            Log.DisplayWebPage("getting-started-video.aspx");
        }

        /// <summary>
        /// Opens each id in list order, passing false for every one; an empty list opens nothing.
        /// </summary>
        private void ActionSessionsOpen(IList<Guid> sessionIds)
        {
            foreach (Guid id in sessionIds)
            {
                m_Context.LocalSessionsManager.OpenSession(id, false);
            }
        }

        #endregion //Actions

        #region Event Handlers
        private void ApplicationOnIdle(Object sender, EventArgs e)
        {
            CheckRefreshData();
        }
        #endregion //EventHandlers

        #region MenuAndToolBarHandlers


        private void btnViewSiteVideo_Click(object sender, EventArgs e)
        {
            ActionHelpGettingStarted();
        }

        private void downloadToolStripButton_Click(object sender, EventArgs e)
        {
            ActionDownloadLoupe();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ActionApplicationExit();
        }

        private void SessionsOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            //since all the relevant changes are just adding new sessions, that's all 
            // we're going to pay attention to.
            if(listChangedEventArgs.ListChangedType == ListChangedType.ItemAdded || listChangedEventArgs.ListChangedType == ListChangedType.Reset)
            {
                // Changes raised off the UI thread queue the panel update asynchronously and
                // return at once. Other change types, removals included, never switch back to the
                // empty panel.
                if (InvokeRequired)
                {
                    var action = new MethodInvoker(DisplaySessionsContentPanel);
                    BeginInvoke(action);
                    return;
                }

                DisplaySessionsContentPanel();
            }
        }

        private void SessionsListGridOnSessionsOpen(object sender, SelectedItemsEventArgs<Guid> selectedItemsEventArgs)
        {
            ActionSessionsOpen(selectedItemsEventArgs.SelectedItems);
        }

        private void helpToolStripButton_Click(object sender, EventArgs e)
        {
            ActionShowHelp();
        }

        private void openSessionButton_Click(object sender, EventArgs e)
        {
            var selected = sessionsListGrid.SelectedItems;

            if(selected == null || selected.Count == 0)
            {
                return;
            }

            // Turns the selected grid items into their Ids so both open paths share one action.
            var sessionKeys = selected.Select(s => s.Id).ToList();

            ActionSessionsOpen(sessionKeys);
        }

        private void sessionsListGrid_SelectedItemsChanged(object sender, EventArgs e)
        {
            var selected = sessionsListGrid.SelectedItems;

            // A null or empty selection disables Open Session, and any other selection enables it.
            if (selected == null || selected.Count == 0)
            {
                openSessionButton.Enabled = false;
                return;
            }

            openSessionButton.Enabled = true;
        }
        #endregion //MenuAndToolBarHandlers

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base cleanup runs.
            if (disposing)
            {
                ReleaseManagedResources();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
