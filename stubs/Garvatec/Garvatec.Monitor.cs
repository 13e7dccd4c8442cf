// Stand-in for the maker's logging agent Garvatec.Monitor: records the session of the program that
// uses it as one file in the local sessions folder, where the viewer reads it. Sending sessions to
// the maker's service is not rebuilt: its settings are kept and nothing is sent.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Garvatec.Data;

using Loupe.Extensibility.Data;

namespace Garvatec.Monitor {
    /// <summary>
    /// The logging agent. The session starts on first use, after Initializing has been raised once.
    /// </summary>
    public static class Log {
        private static readonly object g_Lock = new object();
        private static StreamWriter? g_Session;

        /// <summary>
        /// Raised once, before the session starts, so the program can configure the agent.
        /// </summary>
        public static event EventHandler<LogInitializingEventArgs>? Initializing;

        public static void StartSession(AgentConfiguration? configuration, int skipFrames, string reason) {
            Start(configuration);
        }

        public static void EndSession(SessionStatus status, int skipFrames, string reason) {
            Record("E", status);
        }

        public static void Write(LogMessageSeverity severity, string category, string caption, string? description, params object[] args) {
            Write(severity, LogWriteMode.Queued, null, category, caption, description, args);
        }

        public static void Write(LogMessageSeverity severity, LogWriteMode writeMode, Exception? exception, string category, string caption, string? description, params object[] args) {
            string text = (description == null || args.Length == 0) ? description : string.Format(description, args);
            Record("M", DateTimeOffset.Now.ToString("o"), severity, category, caption, text, exception);
        }

        /// <summary>
        /// Records an Error message for the exception.
        /// </summary>
        public static void ReportException(int skipFrames, Exception exception, string? details, string category, bool attemptRecovery, bool canContinue) {
            Write(LogMessageSeverity.Error, LogWriteMode.WaitForCommit, exception, category, exception.Message, details);
        }

        /// <summary>
        /// Opens the page of the maker's web site in the browser, or tells the user its address.
        /// </summary>
        public static void DisplayWebPage(string page) {
            string url = "http://www.vendor.example/" + page;
            try {
                Process.Start(url);
            }
            catch (Exception) {
                MessageBox.Show("Sorry, we couldn't directly open the web page on your system.  If you'd like, open a browser and go to:\r\n" + url,
                                "Unable to open web browser", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private static void Start(AgentConfiguration? configuration) {
            lock (g_Lock) {
                if (g_Session != null) {
                    return;
                }

                AgentConfiguration config = configuration ?? new AgentConfiguration();
                Initializing?.Invoke(null, new LogInitializingEventArgs(config));

                Guid id = Guid.NewGuid();
                Directory.CreateDirectory(SessionFile.Folder);
                // Flushed on every write, so a viewer in another process sees each record at once.
                g_Session = new StreamWriter(new FileStream(SessionFile.GetPath(id), FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
                g_Session.Write(SessionFile.Format("S", id, config.Publisher.ProductName, config.Publisher.ApplicationName,
                                                   DateTimeOffset.Now.ToString("o"), config.NetworkViewer.AllowLocalClients));
            }
        }

        private static void Record(params object?[] fields) {
            lock (g_Lock) {
                Start(null);
                g_Session!.Write(SessionFile.Format(fields));
            }
        }
    }

    public class LogInitializingEventArgs : EventArgs {
        public LogInitializingEventArgs(AgentConfiguration configuration) {
            Configuration = configuration;
        }

        public AgentConfiguration Configuration { get; }
    }

    /// <summary>
    /// The agent's settings, by section.
    /// </summary>
    public sealed class AgentConfiguration {
        public PublisherConfiguration Publisher { get; } = new PublisherConfiguration();
        public NetworkViewerConfiguration NetworkViewer { get; } = new NetworkViewerConfiguration();
        public EmailConfiguration Email { get; } = new EmailConfiguration();
        public PackagerConfiguration Packager { get; } = new PackagerConfiguration();
        public ServerConfiguration Server { get; } = new ServerConfiguration();
        public AutoSendConsentConfiguration AutoSendConsent { get; } = new AutoSendConsentConfiguration();
    }

    /// <summary>
    /// Who the session belongs to; the names default to the running program's assembly.
    /// </summary>
    public sealed class PublisherConfiguration {
        private static readonly string? g_EntryAssemblyName = Assembly.GetEntryAssembly()?.GetName().Name;

        public string? ProductName { get; set; } = g_EntryAssemblyName;
        public string? ApplicationName { get; set; } = g_EntryAssemblyName;
        public string? PromotionLevelName { get; set; }
    }

    /// <summary>
    /// Who may view the session live.
    /// </summary>
    public sealed class NetworkViewerConfiguration {
        public bool AllowLocalClients { get; set; } = true;
        public bool AllowRemoteClients { get; set; }
    }

    public sealed class EmailConfiguration {
        public string? Server { get; set; }
        public int Port { get; set; }
        public bool UseSsl { get; set; }
        public string? User { get; set; }
        public string? Password { get; set; }
    }

    public sealed class PackagerConfiguration {
        public string? DestinationEmailAddress { get; set; }
    }

    public sealed class ServerConfiguration {
        public bool UseGarvatecService { get; set; }
        public string? CustomerName { get; set; }
        public bool AutoSendSessions { get; set; }
        public bool SendAllApplications { get; set; }
        public bool PurgeSentSessions { get; set; }
    }

    public sealed class AutoSendConsentConfiguration {
        public string? CompanyName { get; set; }
        public string? PrivacyPolicyUrl { get; set; }
        public string? ServiceName { get; set; }
        public int PromptUserOnStartupLimit { get; set; }
        public bool Enabled { get; set; }
    }
}
