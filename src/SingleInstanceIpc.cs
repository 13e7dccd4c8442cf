using System;

namespace Garvatec.Windows.Local {
    /// <summary>
    /// Published by the first instance over remoting; a second launch calls SignalNewInstance with
    /// its arguments, which are handed to the delegate this object was built with.
    /// </summary>
    public class SingleInstanceIpc : MarshalByRefObject {
        private readonly Action<string[]> m_NewInstanceStarted;

        public SingleInstanceIpc(Action<string[]> newInstanceStarted) {
            m_NewInstanceStarted = newInstanceStarted;
        }

        public void SignalNewInstance(string[] args) {
            m_NewInstanceStarted(args);
        }

        /// <summary>
        /// No lease: the object lives as long as the first instance, not remoting's default lease.
        /// </summary>
        public override object? InitializeLifetimeService() {
            return null;
        }
    }
}
