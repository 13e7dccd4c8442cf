// Stand-in for the maker's library Garvatec.Windows.UI: the controls, form helpers and local
// sessions manager that the viewer uses, with the live log view that the manager opens.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Garvatec.Data;
using Garvatec.Server.Client;

using Loupe.Extensibility.Data;

namespace Garvatec.Windows.UI {
    /// <summary>
    /// A button drawn green.
    /// </summary>
    public class GreenButton : Button {
        public GreenButton() {
            BackColor = Color.ForestGreen;
            FlatStyle = FlatStyle.Flat;
            UseVisualStyleBackColor = false;
        }
    }

    public static class FormTools {
        /// <summary>
        /// Gives the control the system's UI font.
        /// </summary>
        public static void ApplyOSFont(Control control) {
            control.Font = SystemFonts.MessageBoxFont;
        }
    }

    /// <summary>
    /// Remembers a form's size, place and maximized state when it closes, and puts them back.
    /// </summary>
    public sealed class FormUserPreferences : IDisposable {
        private readonly Form m_Form;
        private readonly string m_Path;

        /// <summary>
        /// When restore is true, the saved state is put back on the form at once. The state is kept
        /// under the name given, or else the form's own name.
        /// </summary>
        public FormUserPreferences(Form form, bool restore, string? name) {
            m_Form = form;
            m_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garvatec", "Loupe", (name ?? form.Name) + ".window");
            if (restore && File.Exists(m_Path)) {
                string[] saved = File.ReadAllText(m_Path).Split(';');
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = (Rectangle)new RectangleConverter().ConvertFromInvariantString(saved[0]);
                MainWindowMaximized = bool.Parse(saved[1]);
                if (MainWindowMaximized) {
                    form.WindowState = FormWindowState.Maximized;
                }
            }

            form.FormClosing += Form_FormClosing;
        }

        public bool MainWindowMaximized { get; private set; }

        public void Dispose() {
            m_Form.FormClosing -= Form_FormClosing;
        }

        private void Form_FormClosing(object sender, FormClosingEventArgs e) {
            MainWindowMaximized = m_Form.WindowState == FormWindowState.Maximized;
            Rectangle bounds = m_Form.WindowState == FormWindowState.Normal ? m_Form.Bounds : m_Form.RestoreBounds;
            Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
            File.WriteAllText(m_Path, new RectangleConverter().ConvertToInvariantString(bounds) + ";" + MainWindowMaximized);
        }
    }

    /// <summary>
    /// The progress monitors of a long operation, the newest on top. Nothing here draws them.
    /// </summary>
    public sealed class ProgressMonitorStack : IDisposable {
        private readonly Stack<ProgressMonitor> m_Monitors = new Stack<ProgressMonitor>();

        public ProgressMonitorStack(string title) {
            Title = title;
        }

        public string Title { get; }

        public ProgressMonitor NewMonitor(object owner, string status, int maximumSteps) {
            ProgressMonitor monitor = new ProgressMonitor(m_Monitors, owner, status, maximumSteps);
            m_Monitors.Push(monitor);
            return monitor;
        }

        public void Dispose() {
            m_Monitors.Clear();
        }
    }

    /// <summary>
    /// One step of a long operation: its status, its step count and whether it is complete.
    /// </summary>
    public sealed class ProgressMonitor : IDisposable {
        private readonly Stack<ProgressMonitor> m_Stack;

        internal ProgressMonitor(Stack<ProgressMonitor> stack, object owner, string status, int maximumSteps) {
            m_Stack = stack;
            Owner = owner;
            Status = status;
            MaximumSteps = maximumSteps;
        }

        public object Owner { get; }
        public string Status { get; }
        public int MaximumSteps { get; }
        public bool Complete { get; set; }

        /// <summary>
        /// Takes this monitor off its stack.
        /// </summary>
        public void Dispose() {
            if (m_Stack.Count > 0 && m_Stack.Peek() == this) {
                m_Stack.Pop();
            }
        }
    }

    public class SelectedItemsEventArgs<T> : EventArgs {
        public SelectedItemsEventArgs(IList<T> selectedItems) {
            SelectedItems = selectedItems;
        }

        public IList<T> SelectedItems { get; }
    }

    public class SessionSummaryEventArgs : EventArgs {
        public SessionSummaryEventArgs(ISessionSummary summary) {
            Summary = summary;
        }

        public ISessionSummary Summary { get; }
    }

    /// <summary>
    /// Watches the local sessions through its live client and opens live log views of them.
    /// </summary>
    public class LocalSessionsManager : IDisposable {
        // A Windows Forms timer ticks on the UI thread and does not keep the process alive.
        private readonly Timer m_RefreshTimer = new Timer { Interval = 1000 };

        public LocalSessionsManager() {
            LiveClient.Sessions.ListChanged += Sessions_ListChanged;
            m_RefreshTimer.Tick += (sender, e) => LiveClient.Refresh();
        }

        /// <summary>
        /// Raised for each session added to the list.
        /// </summary>
        public event EventHandler<SessionSummaryEventArgs>? NewSession;

        public LiveSessionsClient LiveClient { get; } = new LiveSessionsClient();

        public SessionSummaryCollection Sessions {
            get { return LiveClient.Sessions; }
        }

        /// <summary>
        /// Connects and refreshes the live client, then refreshes it once a second until Stop.
        /// </summary>
        public void Initialize() {
            LiveClient.Connect();
            LiveClient.Refresh();
            m_RefreshTimer.Start();
        }

        public void Stop() {
            m_RefreshTimer.Stop();
            LiveClient.Disconnect();
        }

        /// <summary>
        /// Opens a new live log view of the session.
        /// </summary>
        public void OpenSession(Guid sessionId, bool modal) {
            LiveLogView view = new LiveLogView(sessionId);
            if (modal) {
                view.ShowDialog();
            }
            else {
                view.Show();
            }
        }

        public void Dispose() {
            m_RefreshTimer.Dispose();
        }

        private void Sessions_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e) {
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded) {
                NewSession?.Invoke(this, new SessionSummaryEventArgs(Sessions[e.NewIndex]));
            }
        }
    }

    /// <summary>
    /// A session's messages in order, with new ones added as the application writes them.
    /// </summary>
    internal sealed class LiveLogView : Form {
        private readonly SessionFile m_File;
        private readonly ListView m_Messages = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly Timer m_ReadTimer = new Timer { Interval = 500 };

        internal LiveLogView(Guid sessionId) {
            m_File = new SessionFile(SessionFile.GetPath(sessionId));
            Size = new Size(640, 360);
            foreach (string column in new[] { "Time", "Severity", "Category", "Caption" }) {
                m_Messages.Columns.Add(column, 140);
            }

            Controls.Add(m_Messages);
            ReadMessages();
            m_ReadTimer.Tick += (sender, e) => ReadMessages();
            m_ReadTimer.Start();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                m_ReadTimer.Dispose();
            }

            base.Dispose(disposing);
        }

        private void ReadMessages() {
            foreach (string[] record in m_File.ReadNew()) {
                if (record[0] == "S") {
                    Text = record[2] + " " + record[3] + " - Live Log";
                }
                else if (record[0] == "M") {
                    string time = DateTimeOffset.Parse(record[1], CultureInfo.InvariantCulture).ToString("T");
                    m_Messages.Items.Add(new ListViewItem(new[] { time, record[2], StringReference.GetReference(record[3]), record[4] }));
                }
            }
        }
    }
}
