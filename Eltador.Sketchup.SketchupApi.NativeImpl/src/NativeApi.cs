/*
 * Loads the native modeling library and initializes it once per process. The static constructor
 * runs before the first member of this class is used, so the library is always initialized before
 * any call through this class.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public static partial class NativeApi
{
    public const string SketchUpLibraryName = "SketchUpAPI";

    static NativeApi()
    {
        // The resolver has to be registered before Initialize runs, because that first native call
        // is what triggers the library to load.
        NativeLibrary.SetDllImportResolver(typeof(NativeApi).Assembly, ResolveLibraries);
        Initialize();
    }

    private static IntPtr ResolveLibraries(
        string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
    {
        // Returning zero lets the runtime resolve every other library in its usual way.
        if (libraryName != SketchUpLibraryName)
            return IntPtr.Zero;
        var file = libraryName + ".dll";
        if (OperatingSystem.IsMacOS())
        {
            // For example, /X.app/Contents/MacOS/app becomes /X.app/Contents, and the library is
            // then loaded from Contents/Frameworks/SketchUpAPI.framework/SketchUpAPI.
            var dir = Path.GetDirectoryName(Path.GetDirectoryName(Environment.ProcessPath))!;
            file = Path.Combine(dir, "Frameworks", $"{libraryName}.framework", libraryName);
        }
        return NativeLibrary.Load(file, assembly, searchPath);
    }

    [LibraryImport(SketchUpLibraryName, EntryPoint = "SUInitialize")]
    private static partial void Initialize();
}
