using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

using Garvatec.Monitor;

using Xunit;

using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garvatec.Windows.Local.Tests {
    /// <summary>
    /// Runs the viewer in this process as Program.Run does, each run with its own local
    /// application data; and reaches its parts as a user would, through the window and the tray.
    /// </summary>
    internal static class Viewer {
        static Viewer() {
            // Program.Run's own logging configuration, so this process's session stays unlisted.
            Log.Initializing += (EventHandler<LogInitializingEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<LogInitializingEventArgs>),
                typeof(Program).GetMethod("Log_Initializing", BindingFlags.NonPublic | BindingFlags.Static));
        }

        /// <summary>
        /// Runs the viewer's message loop with the command line arguments. The script runs once the
        /// viewer has started, and must end it as a user would.
        /// </summary>
        internal static void Run(Action<ViewerContext> script, params string[] args) {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewHome());
            string[] commandLine = new[] { "LoupeViewer.exe" }.Concat(args).ToArray();
            ViewerContext context = new ViewerContext(commandLine, new Arguments(commandLine));
            ViewerTrayManager? tray = null;
            ExceptionDispatchInfo? failure = null;

            Timer start = new Timer { Interval = 10 };
            start.Tick += (sender, e) => {
                start.Dispose();
                try {
                    Assert.True(Pump(() => context.TrayManager != null));
                    tray = context.TrayManager;
                    script(context);
                }
                catch (Exception ex) {
                    failure = ExceptionDispatchInfo.Capture(ex);
                    context.ExitThread();
                }
            };
            Timer watchdog = new Timer { Interval = 60000 };
            watchdog.Tick += (sender, e) => {
                failure = failure ?? ExceptionDispatchInfo.Capture(new TimeoutException("The viewer did not end."));
                context.ExitThread();
            };
            start.Start();
            watchdog.Start();
            Application.Run(context);
            watchdog.Dispose();

            // Mono's Application.ExitThread ends the loop without the context's ExitThreadCore,
            // which Windows runs; nor does Mono dispose the tray icon with its container.
            if (context.TrayManager != null) {
                context.ExitThread();
            }

            Application.DoEvents();
            Field<NotifyIcon>(tray!, "m_NotifyIcon").Dispose();
            // Releases the single instance mutex, so the next run is a first instance again; and
            // closes the live log views, which the end of the process would.
            context.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) {
                form.Dispose();
            }
            failure?.Throw();
        }

        /// <summary>
        /// A new empty folder, for a run's own local application data.
        /// </summary>
        internal static string NewHome() {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "loupe-viewer-tests", Guid.NewGuid().ToString())).FullName;
        }

        /// <summary>
        /// Does the action while closing, as the user would, each form that it opens and the pick
        /// takes; returns what read gives for each, a line each.
        /// </summary>
        internal static string Closing(Func<Form, bool> pick, Func<Form, string> read, Action action) {
            string shown = "";
            Timer closer = new Timer { Interval = 50 };
            closer.Tick += (sender, e) => {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(pick).ToList()) {
                    shown += read(form) + "\n";
                    form.Close();
                }
            };
            closer.Start();
            action();
            closer.Dispose();
            return shown;
        }

        /// <summary>
        /// Keeps the message loop going until the condition holds; false after 20 seconds without.
        /// </summary>
        internal static bool Pump(Func<bool> condition) {
            Stopwatch waited = Stopwatch.StartNew();
            while (!condition()) {
                if (waited.Elapsed.TotalSeconds > 20) {
                    return false;
                }

                Application.DoEvents();
                Thread.Sleep(20);
            }

            return true;
        }

        internal static MainWindow? Window {
            get { return Application.OpenForms.OfType<MainWindow>().SingleOrDefault(); }
        }

        /// <summary>
        /// The live log views open now, by their titles.
        /// </summary>
        internal static string[] LiveLogViews {
            get { return Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "LiveLogView").Select(form => form.Text).ToArray(); }
        }

        internal static T Find<T>(Control parent, string name) where T : Control {
            return (T)parent.Controls.Find(name, true).Single();
        }

        internal static void ClickToolbar(string name) {
            Find<ToolStrip>(Window!, "mainToolStrip").Items[name].PerformClick();
        }

        /// <summary>
        /// Opens the tray icon's menu and clicks the item with this text.
        /// </summary>
        internal static void ClickTrayMenu(ViewerContext context, string text) {
            ContextMenuStrip menu = Field<ContextMenuStrip>(context.TrayManager!, "m_ContextMenu");
            menu.Show(0, 0);
            menu.Items.Cast<ToolStripItem>().Single(item => item.Text == text).PerformClick();
            menu.Close();
        }

        /// <summary>
        /// The click handler of the tray's latest alert, which is null until an alert shows.
        /// </summary>
        internal static EventHandler? Alert(ViewerContext context) {
            return Field<EventHandler?>(context.TrayManager!, "m_CurrentBallonDelegate");
        }

        internal static void ClearAlert(ViewerContext context) {
            typeof(ViewerTrayManager).GetField("m_CurrentBallonDelegate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context.TrayManager, null);
        }

        /// <summary>
        /// Raises the tray icon's event as the user's click or double-click does.
        /// </summary>
        internal static void ClickTray(ViewerContext context, string handler) {
            typeof(ViewerTrayManager).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(context.TrayManager, new object[] { context.TrayManager!, EventArgs.Empty });
        }

        internal static T Field<T>(object owner, string name) {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }

    /// <summary>
    /// A stand-in Loupe-enabled application, run in its own process.
    /// </summary>
    internal sealed class StandIn : IDisposable {
        private readonly Process m_Process;

        internal StandIn(string product, string application, params string[] lines) {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInApp.exe");
            m_Process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + product + " " + application) { UseShellExecute = false, RedirectStandardInput = true });
            Log(lines);
        }

        internal void Log(params string[] lines) {
            foreach (string line in lines) {
                m_Process.StandardInput.WriteLine(line);
            }

            m_Process.StandardInput.Flush();
        }

        public void Dispose() {
            m_Process.StandardInput.Close();
            m_Process.WaitForExit();
        }
    }
}
