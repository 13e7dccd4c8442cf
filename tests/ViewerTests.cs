/*
 * Checks the viewer's start, its about box, hiding the window to the tray and bringing it back,
 * and its help buttons, all in-process through Viewer's helpers. Each Run script ends with the
 * toolbar's exit button or the tray menu's Exit so Application.Run returns. Forms that a click
 * opens are read and closed by Closing's timer while the click is still running. The first test
 * needs no message loop and only checks resources served by the Bootstrapper.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Garvatec.Monitor;

using Xunit;

using static Garvatec.Windows.Local.Tests.Viewer;

namespace Garvatec.Windows.Local.Tests {
    public class ViewerTests {
        [Fact]
        public void TheExeCarriesTheMakersLibrariesCompressed() {
            // The embedded library's bytes load as the same assembly that defines Log. An unknown
            // name gives null.
            Assert.Equal(typeof(Log).Assembly.FullName, Assembly.Load(Bootstrapper.LoadBinaryResource("Garvatec.Stubs.dll")).FullName);
            Assert.Null(Bootstrapper.LoadBinaryResource("Missing.dll"));
        }

        [Fact]
        public void StartsWithTheEmptyPanelAndEndsFromTheToolbar() {
            // The logging configuration that the start applies sends its mail over SSL.
            AgentConfiguration configuration = new AgentConfiguration();
            // Calls the private handler directly with a null sender, outside any run, to inspect
            // the configuration it fills in.
            typeof(Program).GetMethod("Log_Initializing", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object?[] { null, new LogInitializingEventArgs(configuration) });
            Assert.True(configuration.Email.UseSsl);

            Run(context => {
                Assert.True(Pump(() => Window != null));
                Assert.Equal("Local Sessions", Window!.Text);
                // A fresh data folder holds no sessions, so the empty panel shows and the grid
                // stays hidden.
                Assert.True(Find<Panel>(Window, "noSessionsFoundPanel").Visible);
                Assert.Equal("Getting Started Video", Find<Button>(Window, "btnViewSiteVideo").Text);
                Assert.True(Find<Button>(Window, "btnViewSiteVideo").Visible);
                Assert.False(Find<Control>(Window, "sessionsListGrid").Visible);
                Assert.True(Field<NotifyIcon>(context.TrayManager!, "m_NotifyIcon").Visible);

                ClickToolbar("exitButton");
            });
        }

        [Fact]
        public void TheTrayMenuShowsTheAboutBox() {
            Run(context => {
                // Each about box is read as its title followed by its controls' texts, all joined
                // with pipes, and then closed.
                string shown = Closing(form => form is AboutDialog, about => about.Text + "|" + string.Join("|", about.Controls.Cast<Control>().Select(control => control.Text)),
                                       () => ClickTrayMenu(context, "About Loupe Viewer"));

                // The first label joins the name and the assembly version with CRLF.
                Assert.Contains("About Loupe Viewer|Loupe Viewer\r\nVersion " + typeof(AboutDialog).Assembly.GetName().Version, shown);
                ClickTrayMenu(context, "Exit");
            });
        }

        [Fact]
        public void ClosingTheWindowLeavesTheTrayWhichBringsItBackWhereItWas() {
            Run(context => {
                Assert.True(Pump(() => Window != null));
                // Set explicitly so each reopen can be checked against known bounds.
                Rectangle bounds = new Rectangle(100, 120, 600, 300);
                Window!.Bounds = bounds;

                // The reminder shows on the first close only; its click, "Open..." and a
                // double-click each bring the window back.
                string?[] reminders = { "TrayManager_DisplayMainForm", null, null };
                Action[] reopens = {
                    () => ClickTray(context, "NotifyIcon_BallonTipClicked"),
                    () => ClickTrayMenu(context, "Open..."),
                    () => ClickTray(context, "NotifyIcon_DoubleClick")
                };
                for (int index = 0; index < reopens.Length; index++) {
                    Window!.Close();
                    // Closing does not end the viewer. The form only leaves OpenForms.
                    Assert.True(Pump(() => Window == null));
                    // Index pairs each close with its expected alert: the reminder handler the
                    // first time, none after.
                    Assert.Equal(reminders[index], Alert(context)?.Method.Name);

                    reopens[index]();
                    // Cleared so the next close's check sees only what that close raises.
                    ClearAlert(context);
                    // Waits for Visible too, since the form may be listed before it shows.
                    Assert.True(Pump(() => Window != null && Window.Visible));
                    Assert.Equal(bounds, Window!.Bounds);
                }

                ClickTrayMenu(context, "Exit");
            });
        }

        [Fact]
        public void TheHelpButtonsShowTheirAddressesWithoutABrowser() {
            Run(context => {
                Assert.True(Pump(() => Window != null));
                // Mono's message box draws its text, which it keeps in the field msgbox_text.
                string shown = Closing(form => form.Text == "Unable to open web browser", message => Field<string>(message, "msgbox_text"), () => {
                    ClickToolbar("helpToolStripButton");
                    ClickToolbar("gettingStartedButton");
                    Find<Button>(Window!, "btnViewSiteVideo").PerformClick();
                    ClickToolbar("downloadToolStripButton");
                });

                Assert.Contains("http://www.vendor.example/support.aspx", shown);
                // The getting-started toolbar button and the panel's video button show the same
                // address, so it appears on exactly two lines.
                Assert.Equal(2, shown.Split('\n').Count(line => line.Contains("http://www.vendor.example/getting-started-video.aspx")));
                Assert.Contains("http://www.vendor.example/Support/Loupe/Latest_Version", shown);
                ClickToolbar("exitButton");
            });
        }
    }
}
