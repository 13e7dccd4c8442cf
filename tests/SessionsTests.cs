using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Garvatec.Data;
using Garvatec.Windows.Local.Properties;
using Garvatec.Windows.Local.Views;

using Loupe.Extensibility.Data;

using Xunit;

using static Garvatec.Windows.Local.Tests.Viewer;

namespace Garvatec.Windows.Local.Tests {
    public class SessionsTests {
        private static DataGridView Grid {
            get { return Find<DataGridView>(Window!, "sessionsGridView"); }
        }

        private static DataGridViewRow? Row(string application) {
            return Grid.Rows.Cast<DataGridViewRow>().SingleOrDefault(row => (string)row.Cells["CaptionColumn"].FormattedValue == application);
        }

        private static string Counts(string application) {
            DataGridViewRow? row = Row(application);
            return row == null ? "" : string.Join(" ", new[] { "CriticalMessagesColumn", "ErrorMessagesCount", "WarningMessagesCount", "MessagesCountColumn" }.Select(column => row.Cells[column].FormattedValue));
        }

        private static Color Icon(string application) {
            return ((Bitmap)Row(application)!.Cells["severityIconColumn"].FormattedValue).GetPixel(8, 8);
        }

        [Fact]
        public void TheWindowListsEachSessionWithItsIconAndLiveCounts() {
            Run(context => {
                Assert.True(Pump(() => Window != null));
                using (StandIn orders = new StandIn("Acme", "Orders", "Error Database down", "Warning Slow"))
                using (new StandIn("Globex", "Billing", "Critical Out of memory")) {
                    Assert.True(Pump(() => Counts("Acme Orders") == "0 1 1 2" && Counts("Globex Billing") == "1 0 0 1"));
                    Assert.Equal(2, Grid.Rows.Count);
                    Assert.True(Grid.Visible);
                    Assert.False(Find<Panel>(Window!, "noSessionsFoundPanel").Visible);
                    Assert.Equal(Resources.Error.GetPixel(8, 8), Icon("Acme Orders"));
                    Assert.Equal(Resources.Critical.GetPixel(8, 8), Icon("Globex Billing"));
                    Assert.InRange(DateTime.Parse((string)Row("Acme Orders")!.Cells["StartDateTimeColumn"].FormattedValue), DateTime.Now.AddMinutes(-2), DateTime.Now);

                    orders.Log("Information Recovered");
                    Assert.True(Pump(() => Counts("Acme Orders") == "0 1 1 3"));
                }

                ClickToolbar("exitButton");
            });
        }

        private sealed class Summary : ISessionSummary {
            public Guid Id { get; } = Guid.NewGuid();
            public string Product { get; set; } = "";
            public string Application { get; set; } = "";
            public string Caption { get; set; } = "";
            public DateTimeOffset DisplayStartDateTime { get; set; }
            public SessionStatus Status { get; set; }
            public int CriticalCount { get; set; }
            public int ErrorCount { get; set; }
            public int WarningCount { get; set; }
            public int MessageCount { get; set; }
        }

        [Fact]
        public void TheIconIsTheWorstOfACrashCriticalsErrorsAndWarnings() {
            SessionSummaryCollection sessions = new SessionSummaryCollection {
                new Summary { Status = SessionStatus.Crashed },
                new Summary { Status = SessionStatus.Normal, CriticalCount = 1, ErrorCount = 1, WarningCount = 1 },
                new Summary { Status = SessionStatus.Running, ErrorCount = 2, WarningCount = 1 },
                new Summary { Status = SessionStatus.Running, WarningCount = 3 },
                new Summary { Status = SessionStatus.Normal, MessageCount = 4 }
            };
            using (Form form = new Form()) {
                SessionsListGrid list = new SessionsListGrid { Dock = DockStyle.Fill };
                form.Controls.Add(list);
                form.Show();
                list.Sessions = sessions;

                Color?[] icons = Find<DataGridView>(list, "sessionsGridView").Rows.Cast<DataGridViewRow>()
                                     .Select(row => (row.Cells["severityIconColumn"].FormattedValue as Bitmap)?.GetPixel(8, 8)).ToArray();
                Color critical = Resources.Critical.GetPixel(8, 8);
                Assert.Equal(new Color?[] { critical, critical, Resources.Error.GetPixel(8, 8), Resources.Warning.GetPixel(8, 8), null }, icons);
            }
        }

        [Fact]
        public void OpenSessionAndADoubleClickOpenLiveLogViews() {
            Run(context => {
                Assert.True(Pump(() => Window != null));
                using (StandIn orders = new StandIn("Acme", "Orders", "Information First")) {
                    Assert.True(Pump(() => Row("Acme Orders") != null));
                    ToolStripItem openSession = Find<ToolStrip>(Window!, "mainToolStrip").Items["openSessionButton"];
                    Grid.ClearSelection();
                    Assert.False(openSession.Enabled);

                    Row("Acme Orders")!.Selected = true;
                    Assert.True(openSession.Enabled);
                    openSession.PerformClick();
                    Assert.Equal(new[] { "Acme Orders - Live Log" }, LiveLogViews);
                    ListView messages = Application.OpenForms.Cast<Form>().Single(form => form.Text == "Acme Orders - Live Log").Controls.OfType<ListView>().Single();
                    Assert.Equal("Information First", messages.Items[0].SubItems[1].Text + " " + messages.Items[0].SubItems[3].Text);

                    orders.Log("Warning Second");
                    Assert.True(Pump(() => messages.Items.Count == 2 && messages.Items[1].SubItems[3].Text == "Second"));

                    Grid.ClearSelection();
                    typeof(Views.SessionsListGrid).GetMethod("sessionsGridView_CellDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(Find<Views.SessionsListGrid>(Window!, "sessionsListGrid"), new object[] { Grid, new DataGridViewCellEventArgs(1, Row("Acme Orders")!.Index) });
                    Assert.Equal(2, LiveLogViews.Count(title => title == "Acme Orders - Live Log"));
                }

                ClickToolbar("exitButton");
            });
        }

        [Fact]
        public void ANewSessionWhileTheWindowIsClosedIsAnnouncedAndItsAlertOpensIt() {
            Run(context => {
                Assert.True(Pump(() => Window != null));
                Window!.Close();
                ClearAlert(context);
                using (new StandIn("Acme", "Orders")) {
                    Assert.True(Pump(() => Alert(context)?.Method.Name == "LocalSessionsManagerOnDisplayLog"));
                    ClickTray(context, "NotifyIcon_BallonTipClicked");
                    Assert.Equal(new[] { "Acme Orders - Live Log" }, LiveLogViews);
                }

                ClickTrayMenu(context, "Exit");
            });
        }
    }
}
