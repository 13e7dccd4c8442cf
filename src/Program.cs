using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Garvatec.Monitor;
using Loupe.Extensibility.Data;

namespace Garvatec.Windows.Local
{
    /// <summary>
    /// Entry point that configures logging, handles start-at-logon and runs the viewer context.
    /// </summary>
    static class Program
    {

        #region Application Settings
        const string StartupRegistryKeyName = @"Software\Microsoft\Windows\CurrentVersion\Run";
        const string StartupRegistryValueName = @"Garvatec Loupe Viewer";

        public const string SetAutoRunCommand = "SetAutoRun";
        public const string AutoRunCommand = "autoRun";
        #endregion

        // The email settings for the Email Gateway
        private const string EmailServer = "mail.vendor.example";
        private const int EmailServerPort = 587;
        private const bool EmailUseSsl = true;
        private const string EmailServerUser = "relay@vendor.example";
        private const string EmailServerPassword = "<EMAIL_SERVER_PASSWORD>";


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Run()
        {
            // Attached before any other Log call so the handler can apply its settings when
            // logging initializes.
            Log.Initializing += Log_Initializing;

            // Both calls must come before any window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Names the UI thread so it can be told apart in the session's log.
            Thread.CurrentThread.Name = "User Interface Main";

            //start our own session immediately to make sure we capture detailed metrics around our own start-up
            Log.StartSession(null, 0, "Starting Loupe Viewer");

            // Element 0 is the executable path, not a user argument.
            var args = Environment.GetCommandLineArgs();

            Arguments arguments = null;

            //Check command line args for autorun commands
            try
            {
                // If Arguments throws, arguments stays null and ViewerContext receives null.
                arguments = new Arguments(args);
                var startValue = arguments[SetAutoRunCommand];

                if (String.IsNullOrEmpty(startValue) == false)
                {
                    bool set;
                    if (Boolean.TryParse(startValue, out set))
                    {
                        SetRunAtStartup(set);
                    }
                }
            }
            catch(Exception ex)
            {
                GC.KeepAlive(ex);
                //swallow any errors with command line args, they're not critical
            }

            var context = new ViewerContext(args, arguments);
            // Blocks until the context's message loop ends. EndSession runs only after a normal
            // return.
            Application.Run(context);
            Log.EndSession(SessionStatus.Normal, 0, "Exiting Loupe Viewer");
        }

        /// <summary>
        /// Called for the /SetAutoRun command line option
        /// to update the start at logon entry in the registry.
        /// </summary>
        /// <param name="runAtStartup">if true, enable start at logon.  if false, disable start at logon</param>
        public static void SetRunAtStartup(bool runAtStartup)
        {
            // Failures are reported, not thrown, so callers never need to handle them.
            try
            {
                //open the key in HKCU (Current User) to add our startup entry
                using RegistryKey key = Registry.CurrentUser.OpenSubKey(StartupRegistryKeyName, true);

                // The entry is per-user under HKCU. Turning it off with throwOnMissingValue false
                // does nothing when the value is already absent.
                if (runAtStartup)
                {
                    //if we're supposed to, set the value to run at startup
                    string command = String.Format("\"{0}\" /{1} start", Assembly.GetExecutingAssembly().Location,
                                                   AutoRunCommand);

                    // The value looks like "<assembly path>" /autoRun start, quoted so paths with
                    // spaces survive.
                    key.SetValue(StartupRegistryValueName, command, RegistryValueKind.String);
                }
                else
                {
                    //delete our value from the registry, we're not supposed to stay running
                    key.DeleteValue(StartupRegistryValueName, false);
                }
            }
            catch(Exception ex)
            {
                Log.ReportException(0, ex, null,ViewerContext.LogCategory,true,true);
            }
        }

        private static void Log_Initializing(object sender, LogInitializingEventArgs e)
        {
            // There's a number of configuration values we're going to set, all specific to the viewer.
            // None of these can be loaded from an .ini file because it makes no sense to have them reconfigured.!!!

            var publisherConfig = e.Configuration.Publisher;
            publisherConfig.PromotionLevelName = "Production";

            //Now let's configure the network viewer - because no one else is allowed to use it
            e.Configuration.NetworkViewer.AllowLocalClients = false;
            // Neither local nor remote clients may connect to this process's network viewer.
            e.Configuration.NetworkViewer.AllowRemoteClients = false;

            //now let's configure our email
            var emailConfig = e.Configuration.Email;
            emailConfig.Server = EmailServer;
            emailConfig.Port = EmailServerPort;
            emailConfig.UseSsl = EmailUseSsl;
            emailConfig.User = EmailServerUser;
            emailConfig.Password = EmailServerPassword;

            //and now the packager configuration to only send to our own email
            var packagerConfig = e.Configuration.Packager;
            packagerConfig.DestinationEmailAddress = "sessions@vendor.example";

            //and now let's configure the server for 
            var serverConfig = e.Configuration.Server;
            serverConfig.UseGarvatecService = true;
            serverConfig.CustomerName = "obreVia";
            // Sessions from all applications are sent automatically and deleted locally once sent.
            serverConfig.AutoSendSessions = true;
            serverConfig.SendAllApplications = true;
            serverConfig.PurgeSentSessions = true;

            //and now the auto consent config for promting policy
            var consentConfig = e.Configuration.AutoSendConsent;
            consentConfig.CompanyName = "Garvatec Software";
            consentConfig.PrivacyPolicyUrl = "http://www.vendor.example/external/CEIP-Privacy-Policy.aspx";
            consentConfig.ServiceName = "Customer Experience Improvement Program";
            consentConfig.PromptUserOnStartupLimit = 2;
            consentConfig.Enabled = true;
        }
    }
}
