/*
 * Checks what the viewer does from its tray. The auto-run test starts the built exe under mono and
 * reads what it writes to Mono's file-backed registry under a fresh HOME. The other tests run the
 * viewer in-process through Viewer.Run. They start StandIn processes to make sessions appear, then
 * watch the tray's latest alert handler, the session count and the open live log views. Each
 * in-process script ends the viewer through the tray menu's Exit so the message loop returns.
 */
using System;
using System.Diagnostics;
using System.IO;

using Xunit;

using static Garvatec.Windows.Local.Tests.Viewer;

namespace Garvatec.Windows.Local.Tests {
    public class TrayTests {
        /// <summary>
        /// Runs the viewer's exe, as built, with a home of its own until the check holds.
        /// </summary>
        private static bool RunExe(string home, string args, Func<bool> check) {
            string build = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs four levels from the test build folder, then goes into src/bin under the test
            // build folder's parent's name.
            string exe = Path.GetFullPath(Path.Combine(build, "..", "..", "..", "..", "src", "bin", new DirectoryInfo(build).Parent.Name, "net48", "LoupeViewer.exe"));
            // UseShellExecute must be false for the EnvironmentVariables set below to reach the
            // process.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false };
            // HOME moves Mono's registry under ~/.mono into this test's folder, so the real user's
            // entries are never touched.
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["XDG_DATA_HOME"] = home;
            using (Process viewer = Process.Start(start)) {
                // Pump gives up after 20 seconds. The process is killed either way, since the exe
                // keeps running in the tray.
                bool held = Pump(check);
                viewer.Kill();
                return held;
            }
        }

        [Fact]
        public void SetAutoRunWritesAndRemovesTheStartAtLogonEntry() {
            string home = NewHome();
            // Mono's registry, with the Run key that Windows always has.
            string run = Directory.CreateDirectory(Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "microsoft", "windows", "currentversion", "run")).FullName;
            string values = Path.Combine(run, "values.xml");
            // Returns empty text until the file exists, so the Contains checks simply keep failing
            // while the exe starts.
            Func<string> entry = () => File.Exists(values) ? File.ReadAllText(values) : "";

            Assert.True(RunExe(home, "/SetAutoRun true", () => entry().Contains("<value name=\"Garvatec Loupe Viewer\"")));
            // The entry's data quotes the exe path and adds the same /autoRun start arguments that
            // the logon test passes.
            Assert.Contains("LoupeViewer.exe&quot; /autoRun start</value>", entry());
            // Removing the only value leaves an empty values element, which is what the wait looks
            // for.
            Assert.True(RunExe(home, "/SetAutoRun false", () => entry().Contains("<values/>")));
        }

        [Fact]
        public void StartedAtLogonItStaysInTheTrayAndAnnouncesNewSessions() {
            Run(context => {
                // Started with /autoRun start, only the tray comes up and no window opens.
                Assert.Null(Window);

                using (new StandIn("Acme", "Orders")) {
                    // The handler's name tells a session announcement apart from the reminder that
                    // closing the window shows.
                    Assert.True(Pump(() => Alert(context)?.Method.Name == "LocalSessionsManagerOnDisplayLog"));
                }

                ClickTrayMenu(context, "Open...");
                Assert.True(Pump(() => Window != null));
                ClickTrayMenu(context, "Exit");
            }, "/autoRun", "start");
        }

        [Fact]
        public void UncheckedAlertsAnnounceNoNewSession() {
            Run(context => {
                Assert.True(Pump(() => Window != null));
                Window!.Close();
                // The menu item toggles. This first click turns alerts off.
                ClickTrayMenu(context, "Show New Session Alerts");
                // Clears the reminder left by the close, so the null check below sees only what
                // the new session did.
                ClearAlert(context);
                using (new StandIn("Acme", "Orders")) {
                    // With alerts off there is nothing to wait for but the session count.
                    Assert.True(Pump(() => context.LocalSessionsManager!.Sessions.Count == 1));
                    Assert.Null(Alert(context));
                }

                ClickTrayMenu(context, "Show New Session Alerts");
                using (new StandIn("Globex", "Billing")) {
                    Assert.True(Pump(() => Alert(context) != null));
                }

                ClickTrayMenu(context, "Exit");
            });
        }

        [Fact]
        public void AnAlertsClickOpensTheSessionItAnnounced() {
            Run(context => {
                Assert.True(Pump(() => Window != null));
                Window!.Close();
                using (new StandIn("Acme", "Orders")) {
                    Assert.True(Pump(() => Alert(context)?.Method.Name == "LocalSessionsManagerOnDisplayLog"));
                    // As when the window is focused: the next session starts unannounced.
                    context.TrayManager!.DisplayNotifications = false;
                    using (new StandIn("Globex", "Billing")) {
                        Assert.True(Pump(() => context.LocalSessionsManager!.Sessions.Count == 2));
                        // Clicking the balloon runs that handler, so only the first session's live
                        // log opens.
                        ClickTray(context, "NotifyIcon_BallonTipClicked");
                        Assert.Equal(new[] { "Acme Orders - Live Log" }, LiveLogViews);
                    }
                }

                ClickTrayMenu(context, "Exit");
            });
        }
    }
}
