// Stand-in for the maker's core library Garvatec: command line arguments and shared strings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvatec {
    /// <summary>
    /// The "/name value" pairs of a command line. A name given without a value has the value "".
    /// </summary>
    public sealed class Arguments {
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the raw command line; element 0 is the executable path and is skipped.
        /// </summary>
        public Arguments(string[] args) {
            string? name = null;
            foreach (string arg in args.Skip(1)) {
                if (arg.StartsWith("/") || arg.StartsWith("-")) {
                    name = arg.Substring(1);
                    m_Values[name] = "";
                }
                else if (name != null) {
                    m_Values[name] = arg;
                    name = null;
                }
            }
        }

        /// <summary>
        /// The value given for the name, or null when the name is absent.
        /// </summary>
        public string? this[string name] {
            get { return m_Values.TryGetValue(name, out string value) ? value : null; }
        }
    }

    /// <summary>
    /// Shares one copy of each repeated string, such as the names read from session records.
    /// </summary>
    public static class StringReference {
        private static readonly Dictionary<int, List<WeakReference>> g_Strings = new Dictionary<int, List<WeakReference>>();

        /// <summary>
        /// Returns the shared copy of the value, which the value itself becomes when it is new.
        /// </summary>
        public static string GetReference(string value) {
            lock (g_Strings) {
                if (!g_Strings.TryGetValue(value.GetHashCode(), out List<WeakReference> references)) {
                    g_Strings[value.GetHashCode()] = references = new List<WeakReference>();
                }

                foreach (WeakReference reference in references) {
                    if (reference.Target is string shared && shared == value) {
                        return shared;
                    }
                }

                references.Add(new WeakReference(value));
                return value;
            }
        }

        /// <summary>
        /// Drops the entries of strings that nothing refers to any more.
        /// </summary>
        public static void Pack() {
            lock (g_Strings) {
                foreach (int hash in g_Strings.Keys.ToList()) {
                    g_Strings[hash].RemoveAll(reference => !reference.IsAlive);
                    if (g_Strings[hash].Count == 0) {
                        g_Strings.Remove(hash);
                    }
                }
            }
        }
    }
}
