using System;
using System.Threading;
using System.Windows.Forms;

using Garvatec;
using Garvatec.Data;
using Garvatec.Monitor;
using Garvatec.Windows.UI;

using Loupe.Extensibility.Data;

namespace Garvatec.Windows.Local {
    /// <summary>
    /// The ApplicationContext for the viewer, handles re-launching and allows us to capture the Idle loop
    /// </summary>
    public class ViewerContext : ApplicationContext {
        internal const string LogCategory = "Loupe.User Interface";

        /// <summary>
        /// The Local\ prefix puts the mutex in the current logon session's namespace, so each
        /// logged-on user session gets its own first instance.
        /// </summary>
        private const string InstanceMutexName = @"Local\GarvatecLoupeLocal";
        private const string IpcName = "GarvatecLoupeLocal";
        private const string IpcObjectName = "SingleInstanceProxy";
        /// <summary>
        /// Must stay consistent with IpcName and IpcObjectName, since the secondary instance
        /// connects through this URI.
        /// </summary>
        private const string IpcObjectUri = "ipc://GarvatecLoupeLocal/SingleInstanceProxy";

        private Mutex? m_SingleInstanceMutex;
        private System.Runtime.Remoting.Channels.IChannel? m_IpcChannel;

        private readonly bool m_IsFirstInstance;
        private readonly string[] m_Args;
        private readonly Arguments m_CommandArgs;

        /// <summary>
        /// Static, so only the first ViewerContext built in this process is recorded.
        /// </summary>
        private static ViewerContext? g_CurrentContext;

        private ViewerTrayManager? m_TrayManager;
        private MainWindow? m_MainForm;

        private bool m_OpenMinimized;
        private bool m_FinalizationRequested;
        private bool m_MinimizedNotificationDisplayed;

        private Garvatec.Windows.UI.LocalSessionsManager? m_LocalSessionsManager;
        private readonly object m_Lock = new object();
        private ISessionSummary? m_LastNewSession;

        /// <summary>
        /// Constructs the new application context
        /// </summary>
        public ViewerContext(string[] rawArgs, Arguments startupArguments) {
            //track the current context only in the first instance.
            if (g_CurrentContext == null) {
                g_CurrentContext = this;
            }

            m_Args = rawArgs;
            m_CommandArgs = startupArguments;

            bool createdNew;
            // The mutex is never acquired; its existence is the flag. createdNew is true only for
            // the process that created it. It must stay referenced until Dispose, or the next
            // launch would also think it is first.
            m_SingleInstanceMutex = new Mutex(false, InstanceMutexName, out createdNew);
            m_IsFirstInstance = createdNew;

            if (m_IsFirstInstance) {
                try {
                    // Create a new IPC server channel that clients running as the current user can use to communicate.
                    System.Collections.IDictionary channelProperties = new System.Collections.Hashtable();
                    channelProperties["portName"] = IpcName;
                    using (System.Security.Principal.WindowsIdentity currentIdentity = System.Security.Principal.WindowsIdentity.GetCurrent()) {
                        // Restricts the IPC port to clients running under this same account name.
                        channelProperties["authorizedGroup"] = currentIdentity.Name;
                    }

                    System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider serverProvider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
                    // SignalNewInstance only passes a string array, which is enough for the Low
                    // filter level.
                    serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

                    m_IpcChannel = new System.Runtime.Remoting.Channels.Ipc.IpcServerChannel(channelProperties, serverProvider);

                    // Register the channel
                    System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(m_IpcChannel, false);

                    // Register as an available service.
                    System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(typeof(SingleInstanceIpc), IpcObjectName, System.Runtime.Remoting.WellKnownObjectMode.Singleton);

                    SingleInstanceIpc singleInstanceIpc = new SingleInstanceIpc(SecondaryInstanceStarted);
                    // Clients get this exact object, wired to SecondaryInstanceStarted, rather
                    // than one the runtime would create for the registered type.
                    System.Runtime.Remoting.RemotingServices.Marshal(singleInstanceIpc, IpcObjectName);
                }
                catch (Exception ex) {
                    Log.Write(LogMessageSeverity.Critical, LogWriteMode.WaitForCommit, ex, ViewerContext.LogCategory, "Unable to create the first instance single instance tracker for applcation", "We won't be able to separate out instances. Exception:\r\n{0}", ex.Message);
                }
            }

            // Initialization is deferred until the message loop is running. That way the tray
            // manager captures the Windows Forms synchronization context.
            Application.Idle += Application_Startup;
        }

        /// <summary>
        /// The context instance for the current executing application, which allows us to wire up a
        /// general exception handler.
        /// </summary>
        public static ViewerContext? Current {
            get { return g_CurrentContext; }
        }

        /// <summary>
        /// The local session manager instance, if we're in the first instance
        /// </summary>
        public Garvatec.Windows.UI.LocalSessionsManager? LocalSessionsManager {
            get {
                lock (m_Lock) {
                    return m_LocalSessionsManager;
                }
            }
        }

        /// <summary>
        /// The tray manager instance, if we're in the first instance.
        /// </summary>
        public ViewerTrayManager? TrayManager {
            get {
                return m_TrayManager;
            }
        }

        /// <summary>
        /// Displays the product about form modally
        /// </summary>
        public void ShowAboutForm() {
            using (AboutDialog aboutForm = new AboutDialog()) {
                if (m_MainForm != null) {
                    aboutForm.ShowDialog(m_MainForm);
                }
                else {
                    aboutForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Performs any necessary cleanup work when the context is disposed
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Closing the last handle removes the named mutex, after which a new launch becomes
            // the first instance.
            base.Dispose(disposing);

            if (m_SingleInstanceMutex != null) {
                m_SingleInstanceMutex.Dispose();
                m_SingleInstanceMutex = null;
            }
        }

        /// <summary>
        /// Handles the notification that the application thread has exited.  This should allow the application to complete exiting.
        /// </summary>
        protected override void ExitThreadCore() {
            // Cleanup runs before base.ExitThreadCore ends the message loop, while forms can still
            // be closed normally.
            if (m_IsFirstInstance) {
                ExitFirstInstance();
            }

            base.ExitThreadCore();
        }

        /// <summary>
        /// Indicates the form should NOT be displayed on startup.
        /// </summary>
        private bool OpenMinimized {
            get { return m_OpenMinimized; }
        }

        private void AsyncSecondaryInstanceStarted(object? state) {
            lock (m_Lock) {
                ShowMainForm(null);
            }
        }

        private void ExitFirstInstance() {
            try {
                Form? mainForm;
                lock (m_Lock) {
                    // The field is cleared under the lock, but the form is closed outside it.
                    mainForm = m_MainForm;
                    if (mainForm != null) {
                        m_MainForm = null;
                    }
                }

                if (mainForm != null) {
                    if (!mainForm.IsDisposed) {
                        mainForm.Close();
                    }

                    // Close raises Closed, whose handler already disposes the form, so the state
                    // is checked again.
                    if (!mainForm.IsDisposed) {
                        mainForm.Dispose();
                    }
                }

                lock (m_Lock) {
                    if (m_TrayManager != null) {
                        // Handlers are detached before disposal so a late menu click cannot reach
                        // a context that is shutting down.
                        m_TrayManager.DisplayAboutForm -= TrayManager_DisplayAboutForm;
                        m_TrayManager.DisplayMainForm -= TrayManager_DisplayMainForm;
                        m_TrayManager.ExitApplication -= TrayManager_ExitApplication;

                        m_TrayManager.Dispose();
                        m_TrayManager = null;
                    }

                    if (m_LocalSessionsManager != null) {
                        m_LocalSessionsManager.Stop();
                        m_LocalSessionsManager.Dispose();
                        m_LocalSessionsManager = null;
                    }
                }

            }
            catch (Exception ex) {
                Log.Write(LogMessageSeverity.Warning, LogWriteMode.Queued, ex, LogCategory, "Exception while exiting application and cleaning up", "We will continue to exit regardless.\r\n{0}", ex.Message);
            }
        }

        /// <summary>
        /// Called when another instance is already running: hands our arguments to it and then exits.
        /// </summary>
        private void InitializeSecondaryInstance() {
            try {
                //route the command line arguments to the first instance, and then exit out...
                m_IpcChannel = new System.Runtime.Remoting.Channels.Ipc.IpcClientChannel();
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(m_IpcChannel, false);

                //If we succeed in signalling the primary instance it will handle it.
                SingleInstanceIpc? singleInstanceIpc = Activator.GetObject(typeof(SingleInstanceIpc), IpcObjectUri) as SingleInstanceIpc;
                // GetObject only builds a proxy. The first real contact with the primary is this
                // call, so connection failures surface here and land in the catch.
                singleInstanceIpc!.SignalNewInstance(m_Args);
            }
            catch (Exception ex) {
                //we couldn't send the command arguments because we couldn't connect to the primary instance!
                Log.Write(LogMessageSeverity.Error, LogWriteMode.WaitForCommit, ex, ViewerContext.LogCategory, "Unable to send command line from secondary instance to primary", "We've detected a primary instance exists, but we failed to send our arguments to it.  The user will believe nothing happened...\r\nException: {0}", ex.Message);
            }

            //and, exit, because this is a secondary instance!
            Garvatec.Monitor.Log.EndSession(SessionStatus.Normal, 0, "Exiting because another instance of Analyst is already running");
            this.ExitThread();
        }

        private void InitializeFirstInstance() {
            m_OpenMinimized = false;
            // Any non-empty autoRun value counts; its content is not inspected. Started so, the
            // viewer stays in the tray with no window, and MainForm_Closed skips the still-running reminder.
            string? openMinimizedArg = m_CommandArgs[Program.AutoRunCommand];
            if (!string.IsNullOrEmpty(openMinimizedArg)) {
                m_OpenMinimized = true;
            }

            // Created on the UI thread inside the running message loop, so its captured context
            // posts back to this thread.
            m_TrayManager = new ViewerTrayManager();

            using (ProgressMonitorStack monitors = new ProgressMonitorStack("Loading Garvatec Loupe Desktop")) {
                using (ProgressMonitor progress = monitors.NewMonitor(this, "Loading Garvatec Loupe Desktop..", 3)) {
                    //start up the session manager
                    m_LocalSessionsManager = new Garvatec.Windows.UI.LocalSessionsManager();
                    // Subscribed before Initialize so the handler is already in place for anything
                    // Initialize raises.
                    m_LocalSessionsManager.NewSession += LocalSessionsManagerOnNewSession;
                    m_LocalSessionsManager.Initialize();

                    //hook up events needed to really do stuff.
                    m_TrayManager.DisplayAboutForm += TrayManager_DisplayAboutForm;
                    m_TrayManager.DisplayMainForm += TrayManager_DisplayMainForm;
                    m_TrayManager.ExitApplication += TrayManager_ExitApplication;

                    if (OpenMinimized) {
                        m_TrayManager.DisplayNotifications = true;
                    }
                    else {
                        ShowMainForm(monitors);
                    }
                    progress.Complete = true;
                }
            }
        }

        /// <summary>
        /// Callers are startup, the tray menu and double-click, and secondary-launch signals posted
        /// to the UI thread. An existing window is restored rather than a second one being created.
        /// </summary>
        private void ShowMainForm(ProgressMonitorStack? monitorStack) {
            lock (m_Lock) {
                if (m_MainForm == null) {
                    m_MainForm = new MainWindow();
                    m_MainForm.Initialize(this);
                    // Hooked before Show so the context learns of a close that happens at any
                    // point after display.
                    m_MainForm.Closed += MainForm_Closed;

                    m_MainForm.Show();

                    if (m_MainForm != null) {
                        m_MainForm.Activated += MainForm_Activated;
                        m_MainForm.Deactivate += MainForm_Deactivate;
                    }
                }
                else {
                    MainWindow? mainForm = m_MainForm;
                    if (mainForm != null) {
                        mainForm.Restore();
                    }
                    else {
                        if (m_MainForm.WindowState == FormWindowState.Minimized) {
                            m_MainForm.WindowState = FormWindowState.Normal;
                        }

                        m_MainForm.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// When the form is focused we don't need to display notifications
        /// </summary>
        private void MainForm_Activated(object? sender, EventArgs e) {
            // Balloons are suppressed while the user is looking at the window.
            m_TrayManager!.DisplayNotifications = false;
        }

        /// <summary>
        /// When the form is de-focused we do want to display notifications
        /// </summary>
        private void MainForm_Deactivate(object? sender, EventArgs e) {
            m_TrayManager!.DisplayNotifications = true;
        }

        /// <summary>
        /// When the form is closed, unhook from its events and dispose it; the application keeps running in the tray.
        /// </summary>
        private void MainForm_Closed(object? sender, EventArgs e) {
            try {
                // The next Idle pass runs ForceFinalization to reclaim what the closed window
                // held.
                m_FinalizationRequested = true;

                Form mainForm = (Form)sender!;
                // Every handler added in ShowMainForm is removed here so the disposed form keeps
                // no link to this context.
                mainForm.Closed -= MainForm_Closed;
                mainForm.Activated -= MainForm_Activated;
                mainForm.Deactivate -= MainForm_Deactivate;
                mainForm.Dispose();

                lock (m_Lock) {
                    m_MainForm = null;
                }

                m_TrayManager!.DisplayNotifications = true;
                // The reminder is shown at most once per run. It is skipped when started with
                // autoRun, since the user did not open the window themselves.
                if (!m_OpenMinimized && !m_MinimizedNotificationDisplayed) {
                    m_MinimizedNotificationDisplayed = true;
                    m_TrayManager.DisplayNotification(
                                  "Loupe is Still Running",
                                  "You can reopen the session list from here any time.",
                                  TrayManager_DisplayMainForm);
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Forces a garbage collection attempt and waits for any finalizers to exit.  This
        /// should get us to a completely "cold" environment so that any objects that might be GC'd are done so
        /// to get conservative estimates for memory footprint.
        /// </summary>
        private void ForceFinalization() {
            // The flag is cleared first so the next Idle pass does not repeat the work.
            m_FinalizationRequested = false;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The second collection reclaims objects that only became unreachable once their
            // finalizers ran.
            GC.Collect();

            //Now pack the strings - we don't do it with every finalization, but whenever we call
            //this, which is after a major operation, we want to pack the strings.
            StringReference.Pack();
        }

        /// <summary>
        /// The startup event handler allows us to do some of our initialization
        /// after the main form has been displayed.
        /// </summary>
        private void Application_Startup(object? sender, EventArgs e) {
            lock (m_Lock) {
                //we only need to do this once, so unregister.
                Application.Idle -= Application_Startup;

                if (m_IsFirstInstance) {
                    InitializeFirstInstance();
                }
                else {
                    // This ends the thread, but the Idle hook below is still added;
                    // Application_Idle only acts on m_FinalizationRequested.
                    InitializeSecondaryInstance();
                }

                //then add back to the app Idle loop...
                Application.Idle += Application_Idle;
            }
        }

        private void Application_Idle(object? sender, EventArgs e) {
            lock (m_Lock) {
                if (m_FinalizationRequested) {
                    ForceFinalization();
                }
            }
        }

        /// <summary>
        /// Handles the tray manager's request to "close" the application
        /// </summary>
        private void TrayManager_ExitApplication(object? sender, EventArgs e) {
            this.ExitThread();
        }

        /// <summary>
        /// Display the application's About form.
        /// </summary>
        private void TrayManager_DisplayAboutForm(object? sender, EventArgs e) {
            this.ShowAboutForm();
        }

        /// <summary>
        /// Display the main form.
        /// </summary>
        private void TrayManager_DisplayMainForm(object? sender, EventArgs e) {
            ShowMainForm(null);
        }

        /// <summary>
        /// Raised when the local session manager reports a new session
        /// </summary>
        private void LocalSessionsManagerOnNewSession(object? sender, SessionSummaryEventArgs e) {
            // Only an announced session is stored, so a click opens the session its balloon named.
            if (TrayManager!.DisplayNotifications && TrayManager.ShowNewSessionAlerts) {
                m_LastNewSession = e.Summary;
                TrayManager.DisplayNotification(
                            string.Format("New {0} Session Starting", e.Summary.Application),
                            "Click to view the log",
                            LocalSessionsManagerOnDisplayLog);
            }
        }

        /// <summary>
        /// Raised when the tray icon notification is clicked
        /// </summary>
        private void LocalSessionsManagerOnDisplayLog(object? sender, EventArgs e) {
            // The field is read once into a local so a concurrent update cannot change it between
            // the check and the use.
            ISessionSummary? newSession = m_LastNewSession;
            if (newSession != null) {
                m_LocalSessionsManager!.OpenSession(newSession.Id, false);
            }
        }

        private void SecondaryInstanceStarted(string[] args) {
            // Remoting calls arrive on a non-UI thread, so the work is posted to the tray
            // manager's context. The args travel as state, but the handler only brings up the main
            // form.
            m_TrayManager!.SynchronizationContext.Post(AsyncSecondaryInstanceStarted, args);
        }
    }
}
