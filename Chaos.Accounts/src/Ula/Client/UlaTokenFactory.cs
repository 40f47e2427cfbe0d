/*
 * Creates short-lived tokens by calling a native library under a process-wide lock. The static
 * constructor maps the import name to a DLL in the application's base directory. Each call
 * initializes the native auth state and asks for a token. It copies the token string into managed
 * memory and frees the native copy. The finally block always calls DestroyAuth, so the teardown
 * runs on success and on every error.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Chaos.Accounts.Ula.Client;

public partial class UlaTokenFactory : IUlaTokenFactory
{
    /// <summary>
    /// Static, so it covers all instances: one call's InitAuth, CreateToken and DestroyAuth never
    /// interleave with another call's.
    /// </summary>
    private static readonly Lock NativeLock = new();

    static UlaTokenFactory()
    {
        var thisAssembly = typeof(UlaTokenFactory).Assembly;
        var assemblyDir = AppContext.BaseDirectory;
        var defaultLibraryName = "ula-token.dll";
        var filePath = System.IO.Path.Combine(assemblyDir, defaultLibraryName);

        // Only imports of "Chaos.Accounts.Native" from this assembly are resolved here; returning
        // IntPtr.Zero lets the runtime fall back to its default search for everything else.
        NativeLibrary.SetDllImportResolver(thisAssembly, 
            (name, assembly, _) =>
                assembly == thisAssembly && name == "Chaos.Accounts.Native"
                    ? NativeLibrary.Load(filePath)
                    : IntPtr.Zero);
    }

    public string CreateToken(string issuer, TimeSpan expirationDuration)
    {
        using var _ = NativeLock.EnterScope();
        try
        {
            // A non-zero pointer from InitAuth points to an ANSI error message, which becomes the
            // exception text; DestroyAuth still runs in the finally block.
            var error = InitAuth();
            if (error != IntPtr.Zero)
            {
                throw new UlaNativeException(Marshal.PtrToStringAnsi(error));
            }

            IntPtr tokenPtr;
            (tokenPtr, error) = CreateToken(issuer, (uint)expirationDuration.TotalSeconds);

            if (error != IntPtr.Zero)
            {
                throw new UlaNativeException(Marshal.PtrToStringAnsi(error));
            }
            
            if (tokenPtr != IntPtr.Zero)
            {
                // The text is copied into a managed string before FreeString releases the native
                // buffer, so the returned value does not depend on native memory.
                var tokenString = Marshal.PtrToStringAnsi(tokenPtr);
                FreeString(tokenPtr);
                return tokenString;    
            }

            throw new UlaNativeException("Token is null");
        }
        finally
        {
            DestroyAuth();
        }
    }

    [LibraryImport("Chaos.Accounts.Native", EntryPoint = "InitAuth", StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint InitAuth();

    [LibraryImport("Chaos.Accounts.Native", EntryPoint = "DestroyAuth")]
    private static partial void DestroyAuth();

    [LibraryImport("Chaos.Accounts.Native", EntryPoint = "FreeString")]
    private static partial void FreeString(nint str);
    
    [LibraryImport("Chaos.Accounts.Native", EntryPoint = "CreateToken", StringMarshalling = StringMarshalling.Utf8)]
    private static partial TokenResponse CreateToken(
        string issuer, 
        uint expiration);

    /// <summary>
    /// Matches the native return value of two pointers, token first and then error; Deconstruct
    /// lets the call site assign both as a tuple.
    /// </summary>
    private struct TokenResponse
    {
        public IntPtr Token;
        public IntPtr Error;

        public void Deconstruct(out IntPtr token, out IntPtr error)
        {
            token = Token;
            error = Error;
        }
    }
}
