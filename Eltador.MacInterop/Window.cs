using System.Runtime.InteropServices;

namespace Eltador.MacInterop.AppKit;

/// <summary>An AppKit window (NSWindow) reached through its native handle.</summary>
public sealed partial class Window
{
    internal const string ObjCLibrary = "/usr/lib/libobjc.A.dylib";

    private Window(nint handle) => Handle = handle;

    public nint Handle { get; }

    public static Window FromPointer(nint handle) => new(handle);

    /// <summary>How the window takes part in Spaces, Exposé and full screen ([NSWindow collectionBehavior]).</summary>
    public WindowCollectionBehavior CollectionBehavior
    {
        get => (WindowCollectionBehavior)objc_msgSend_ULong(Handle, sel_registerName("collectionBehavior"));
        set => objc_msgSend_SetULong(Handle, sel_registerName("setCollectionBehavior:"), (ulong)value);
    }

    /// <summary>Calls the action on each notification of the given name the window posts, until the observer is removed.</summary>
    public WindowObserver GetObserver(string notificationName, Action action) => new(this, notificationName, action);

    [LibraryImport(ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    internal static partial nint sel_registerName(string name);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial ulong objc_msgSend_ULong(nint receiver, nint selector);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial void objc_msgSend_SetULong(nint receiver, nint selector, ulong value);
}
