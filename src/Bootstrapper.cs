using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;

namespace Garvatec.Windows.Local {
    /// <summary>
    /// This class exists to load in embedded resource assemblies and is the actual Main() in the main EXE, so it is the bootstrapping class.
    /// </summary>
    internal static class Bootstrapper {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            // The handler must be attached before anything touches a type from an embedded
            // assembly. Main only references Program, so JIT-compiling Main does not need those
            // assemblies yet.
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

            Program.Run();
        }

        /// <summary>
        /// Event handler for missing assemblies.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="args">Used to get the name of the missing assembly for resource lookup.</param>
        /// <returns>The requested assembly, resource-loaded, or null.</returns>
        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args) {
            // Only the simple name is used. Version, culture and public key token in args.Name are
            // ignored, so any requested version maps to the single embedded copy.
            AssemblyName assemblyName = new AssemblyName(args.Name);

            //see if we have it as a compressed resource
            byte[] assemblyData = LoadBinaryResource(assemblyName.Name + ".dll");

            // Returning null lets the runtime continue with its normal failure for an assembly
            // that is not embedded.
            if (assemblyData == null) {
                return null;
            }

            return Assembly.Load(assemblyData);
        }

        /// <summary>
        /// Returns null when no matching resource exists. For "Foo.dll" the resource looked up is
        /// "Garvatec.Windows.Local.Resources.Foo.dll.gz".
        /// </summary>
        public static byte[] LoadBinaryResource(string assemblyFileName) {
            //resource files end up in the root namespace - so assemblyFilename includes a .dll
            string resourceName = "Garvatec.Windows.Local.Resources." + assemblyFileName + ".gz";

            using (Stream? resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)) {
                if (resourceStream == null) {
                    return null;
                }

                // leaveOpen is true; the outer using still disposes the resource stream after the
                // GZip stream.
                using (GZipStream gzipStream = new GZipStream(resourceStream, CompressionMode.Decompress, true)) {
                    using (MemoryStream uncompressedStream = new MemoryStream()) {
                        byte[] buffer = new byte[16384];
                        int bytesRead;

                        // Read returns 0 only at the end of the compressed data. Each pass copies
                        // up to 16384 bytes.
                        while ((bytesRead = gzipStream.Read(buffer, 0, buffer.Length)) != 0) {
                            uncompressedStream.Write(buffer, 0, bytesRead);
                        }

                        gzipStream.Flush();
                        uncompressedStream.Flush();

                        return uncompressedStream.ToArray();
                    }
                }
            }
        }
    }
}
