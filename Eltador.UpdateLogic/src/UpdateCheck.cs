/*
 * Asks a native library whether the plug-in is up to date and maps its one-byte answer to
 * UpdateCheckResult. A static constructor installs a resolver so the library loads from a file
 * beside this assembly. CheckUpToDate encodes each request string as UTF-8, pins the buffers, and
 * passes pointers with lengths in a Request struct. All checks share one static lock, and an
 * exception, a lock timeout or an unset answer bit each yield Failure.
 */
using Eltador.Core.Logging;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.UpdateLogic
{
    /// <summary>
    /// Logic to check if the current Eltador plug-in installation is up to date with the latest update information. 
    /// </summary>
    public partial class UpdateCheck : IUpdateCheck
    {
        static UpdateCheck()
        {
            Assembly thisAssembly = typeof(UpdateCheck).Assembly;
            // The file name ends in .dll on Windows and .dylib elsewhere, e.g.
            // Eltador.UpdateLogic.Native.dll.
            var assemblyPath = Path.Combine(thisAssembly.GetFileDir(), DllImportName + DllExtension);

            // Only the import named DllImportName from this assembly is redirected; returning
            // default for anything else lets the runtime fall back to its normal search.
            NativeLibrary.SetDllImportResolver(thisAssembly, (name, assembly, _) =>
                assembly == thisAssembly && name == DllImportName
                    ? NativeLibrary.Load(assemblyPath)
                    : default
            );
        }

#pragma warning disable CA1822 // Mark members as static
        /// <summary>
        /// Does nothing in this implementation.
        /// </summary>
        public void WarnComponentsOutdated()
        {
        }
#pragma warning restore CA1822 // Mark members as static

        /// <summary>
        /// Checks if the Eltador installation is up to date using the native update logic.
        /// </summary>
        /// <param name="request"></param>
        public UpdateCheckResult CheckUpToDate(ComponentUpdateCheckRequest request)
        {
            // The native call runs on a thread-pool thread while the caller blocks on Wait, so the
            // method stays synchronous.
            var task = Task.Run(() =>
            {
                // Waits up to 60 seconds for the shared lock; on timeout it returns false without
                // touching native code or entering the try block.
                if (!SyncRoot.TryEnter(TimeSpan.FromSeconds(60)))
                {
                    return false;
                }

                try
                {
                    // A null string makes GetBytes throw, which the catch below turns into false.
                    byte[] machineBytes = Encoding.UTF8.GetBytes(request.MachineName);
                    byte[] userBytes = Encoding.UTF8.GetBytes(request.UserName);
                    byte[] cadBytes = Encoding.UTF8.GetBytes(request.Cad);
                    byte[] cadVersionBytes = Encoding.UTF8.GetBytes(request.CadVersion);
                    byte[] eltadorVersionBytes = Encoding.UTF8.GetBytes(request.EltadorVersion);
                    byte[] lastOpenedFilePath = Encoding.UTF8.GetBytes(request.LastOpenedFile);

                    unsafe
                    {
                        // Pinning stops the garbage collector from moving the buffers while native
                        // code reads them; an empty array pins to a null pointer sent with size 0,
                        // and a null Fingerprint throws on Length and is caught.
                        fixed (byte* machineNamePtr = machineBytes)
                        fixed (byte* userNamePtr = userBytes)
                        fixed (byte* cadPtr = cadBytes)
                        fixed (byte* cadVersionPtr = cadVersionBytes)
                        fixed (byte* eltadorVersionPtr = eltadorVersionBytes)
                        fixed (byte* lastOpenedFilePathPtr = lastOpenedFilePath)
                        fixed (byte* fingerprintPtr = request.Fingerprint)
                        {
                            Native.Request payload = new()
                            {
                                MachineName = new(machineNamePtr, machineBytes.Length),
                                UserName = new(userNamePtr, userBytes.Length),
                                Cad = new(cadPtr, cadBytes.Length),
                                CadVersion = new(cadVersionPtr, cadVersionBytes.Length),
                                EltadorVersion = new(eltadorVersionPtr, eltadorVersionBytes.Length),
                                LastOpenedFile = new(lastOpenedFilePathPtr, lastOpenedFilePath.Length),
                                Fingerprint = new(fingerprintPtr, request.Fingerprint.Length)
                            };

                            // Only bit 0x40 of the returned byte counts: Success 'R' is 0x52, and
                            // 0x52 & 0x40 = 0x40 gives true, while Failure '\'' is 0x27 and gives
                            // 0.
                            return ((byte)Native.CheckUpToDate(&payload) & 0x40) > 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    // If no logger is set the exception is dropped and the check just reports
                    // false.
                    _logger?.LogException(e);
                    return false;
                }
                finally
                {
                    // Reached only after a successful TryEnter, so each Exit matches one
                    // acquisition.
                    SyncRoot.Exit();
                }
            });
            task.Wait();

            return task.IsCompletedSuccessfully && task.Result
                ? UpdateCheckResult.Success
                : UpdateCheckResult.Failure;
        }

        /// <summary>
        /// Releases the native update logic.
        /// </summary>
        public static void Shutdown()
        {
            Native.Cleanup();
        }


        /// <summary>
        /// UnmanagedCallersOnly makes this callable from native code through a function pointer,
        /// not from managed code; messageSize is cast to int, so it must stay within int range.
        /// </summary>
        [UnmanagedCallersOnly]
        private static unsafe void OnUnmanagedLogEntry(LogLevel level, byte* messagePtr, ulong messageSize)
        {
            string message = Encoding.UTF8.GetString(messagePtr, (int)messageSize);
            _logger?.Log(level, message);
        }

        private static partial class Native
        {
            [LibraryImport(DllImportName, EntryPoint = "UpdateLogic_CheckUpToDate")]
            public static unsafe partial Response CheckUpToDate(
                Request* request);

            [LibraryImport(DllImportName, EntryPoint = "UpdateLogic_Cleanup")]
            public static partial void Cleanup();

            /// <summary>
            /// The bytes carry no terminating zero, so the length travels with the pointer as a
            /// 64-bit count.
            /// </summary>
            public struct Span
            {
                public unsafe byte* Data;
                public ulong Size;

                public unsafe Span(byte* data, int size)
                {
                    Data = data;
                    Size = (ulong)size;
                }
            }

            /// <summary>
            /// Fields sit in declaration order, so reordering them changes what lands at each
            /// offset the native side receives.
            /// </summary>
            public struct Request
            {
                public Span Fingerprint;
                public Span MachineName;
                public Span UserName;
                public Span Cad;
                public Span CadVersion;
                public Span EltadorVersion;
                public Span LastOpenedFile;
            }

            public enum Response : byte
            {
                Success = (byte)'R',
                Failure = (byte)'\'',
            }
        }

        private const string DllImportName = "Eltador.UpdateLogic.Native";
        private static readonly string DllExtension = OperatingSystem.IsWindows() ? ".dll" : ".dylib";

        private static readonly Lock SyncRoot = new(); // Synchronizes calls so that multiple threads running at the same time don't interfere with each other.
        private static ILogger? _logger;
    }
}
