// Stand-in for the maker's library Loupe.Extensibility.Data: the session and message types that
// the viewer and the stand-in logging agent share.
using System;

namespace Loupe.Extensibility.Data {
    /// <summary>
    /// Where a session stands: running until its application ends it.
    /// </summary>
    public enum SessionStatus {
        Unknown,
        Running,
        Normal,
        Crashed
    }

    /// <summary>
    /// The severity of a logged message, most severe first.
    /// </summary>
    public enum LogMessageSeverity {
        None,
        Critical,
        Error,
        Warning,
        Information,
        Verbose
    }

    /// <summary>
    /// Whether a write returns at once or after the message is recorded. Every write here is
    /// recorded before it returns.
    /// </summary>
    public enum LogWriteMode {
        Queued,
        WaitForCommit
    }

    /// <summary>
    /// What is known of one session: who logged it, when it started and its message counts.
    /// </summary>
    public interface ISessionSummary {
        Guid Id { get; }
        string Product { get; }
        string Application { get; }
        string Caption { get; }
        DateTimeOffset DisplayStartDateTime { get; }
        SessionStatus Status { get; }
        int CriticalCount { get; }
        int ErrorCount { get; }
        int WarningCount { get; }
        int MessageCount { get; }
    }
}
