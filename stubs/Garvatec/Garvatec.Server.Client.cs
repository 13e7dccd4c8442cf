// Stand-in for the maker's library Garvatec.Server.Client: the live sessions client, reading the
// session records that Loupe-enabled applications on this computer write in the local sessions folder.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using Garvatec.Data;

namespace Garvatec.Server.Client {
    /// <summary>
    /// Keeps a list of the local sessions that allow local clients, as their applications log.
    /// </summary>
    public class LiveSessionsClient {
        private readonly Dictionary<string, SessionSummary> m_Summaries = new Dictionary<string, SessionSummary>();

        public SessionSummaryCollection Sessions { get; } = new SessionSummaryCollection();

        /// <summary>
        /// When set, updates run on its thread.
        /// </summary>
        public ISynchronizeInvoke? SyncObject { get; set; }

        public bool IsConnected { get; private set; }

        internal void Connect() {
            Directory.CreateDirectory(SessionFile.Folder);
            IsConnected = true;
        }

        internal void Disconnect() {
            IsConnected = false;
        }

        /// <summary>
        /// Adds the new sessions and updates in place those that logged since the last refresh.
        /// </summary>
        public void Refresh() {
            ISynchronizeInvoke? syncObject = SyncObject;
            if (syncObject != null && syncObject.InvokeRequired) {
                syncObject.Invoke(new MethodInvoker(Refresh), null);
                return;
            }

            foreach (string path in Directory.GetFiles(SessionFile.Folder, "*.session")) {
                if (!m_Summaries.TryGetValue(path, out SessionSummary summary)) {
                    m_Summaries[path] = summary = new SessionSummary(path);
                }

                if (!summary.Update() || !summary.AllowLocalClients) {
                    continue;
                }

                int index = Sessions.IndexOf(summary);
                if (index < 0) {
                    Sessions.Add(summary);
                }
                else {
                    Sessions.ResetItem(index);
                }
            }
        }
    }
}
