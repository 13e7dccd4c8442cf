// Stand-in for the maker's library Garvatec.Data: the session list and the local session records
// that the stand-in agent writes and the viewer reads.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Loupe.Extensibility.Data;

namespace Garvatec.Data {
    /// <summary>
    /// The bindable list of sessions that the viewer shows.
    /// </summary>
    public class SessionSummaryCollection : BindingList<ISessionSummary> {
        /// <summary>
        /// Raised after the views bound to the list have taken the change in. Under Mono a grid
        /// that a listener makes visible in the middle of an addition would show the new session twice.
        /// </summary>
        public new event ListChangedEventHandler? ListChanged;

        protected override void OnListChanged(ListChangedEventArgs e) {
            base.OnListChanged(e);
            ListChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// One session's record: a line for each record, its fields separated by tabs. The first line
    /// is the session ("S", id, product, application, start time, whether local clients may view
    /// it), then a line for each message ("M", time, severity, category, caption, description,
    /// exception), then, once it ends, its status ("E", status).
    /// </summary>
    internal sealed class SessionFile {
        // Tabs, line ends and backslashes inside a field are written as a backslash and a code.
        private const string Special = "\\\t\r\n";
        private const string Codes = "\\trn";

        private readonly string m_Path;
        private long m_Position;

        internal SessionFile(string path) {
            m_Path = path;
        }

        internal static string Folder {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garvatec", "Loupe", "Sessions"); }
        }

        internal static string GetPath(Guid sessionId) {
            return Path.Combine(Folder, sessionId + ".session");
        }

        internal static string Format(params object?[] fields) {
            return string.Join("\t", fields.Select(field => Regex.Replace(Convert.ToString(field, CultureInfo.InvariantCulture), "[\\\\\t\r\n]",
                                                                          special => "\\" + Codes[Special.IndexOf(special.Value[0])]))) + "\n";
        }

        /// <summary>
        /// The records written since the last call; a line not yet finished waits for the next.
        /// </summary>
        internal IEnumerable<string[]> ReadNew() {
            byte[] data;
            using (FileStream stream = new FileStream(m_Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)) {
                stream.Position = m_Position;
                data = new BinaryReader(stream).ReadBytes((int)(stream.Length - m_Position));
            }

            int end = Array.LastIndexOf(data, (byte)'\n') + 1;
            m_Position += end;
            return Encoding.UTF8.GetString(data, 0, end).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                           .Select(line => line.Split('\t').Select(field => Regex.Replace(field, @"\\(.)", code => Special[Codes.IndexOf(code.Groups[1].Value[0])].ToString())).ToArray())
                           .ToList();
        }
    }

    /// <summary>
    /// A session as its record tells it so far.
    /// </summary>
    internal sealed class SessionSummary : ISessionSummary {
        private readonly SessionFile m_File;

        internal SessionSummary(string path) {
            m_File = new SessionFile(path);
        }

        public Guid Id { get; private set; }
        public string Product { get; private set; } = "";
        public string Application { get; private set; } = "";
        public string Caption { get { return Application; } }
        public DateTimeOffset DisplayStartDateTime { get; private set; }
        public SessionStatus Status { get; private set; }
        public int CriticalCount { get; private set; }
        public int ErrorCount { get; private set; }
        public int WarningCount { get; private set; }
        public int MessageCount { get; private set; }
        internal bool AllowLocalClients { get; private set; }

        /// <summary>
        /// Applies what the application recorded since the last call; false when it recorded nothing.
        /// </summary>
        internal bool Update() {
            bool changed = false;
            foreach (string[] record in m_File.ReadNew()) {
                changed = true;
                switch (record[0]) {
                    case "S":
                        Id = Guid.Parse(record[1]);
                        Product = StringReference.GetReference(record[2]);
                        Application = StringReference.GetReference(record[3]);
                        DisplayStartDateTime = DateTimeOffset.Parse(record[4], CultureInfo.InvariantCulture);
                        AllowLocalClients = bool.Parse(record[5]);
                        Status = SessionStatus.Running;
                        break;
                    case "M":
                        MessageCount++;
                        switch ((LogMessageSeverity)Enum.Parse(typeof(LogMessageSeverity), record[2])) {
                            case LogMessageSeverity.Critical:
                                CriticalCount++;
                                break;
                            case LogMessageSeverity.Error:
                                ErrorCount++;
                                break;
                            case LogMessageSeverity.Warning:
                                WarningCount++;
                                break;
                        }
                        break;
                    case "E":
                        Status = (SessionStatus)Enum.Parse(typeof(SessionStatus), record[1]);
                        break;
                }
            }

            return changed;
        }
    }
}
