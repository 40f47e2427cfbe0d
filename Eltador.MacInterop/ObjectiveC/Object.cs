using System.Runtime.InteropServices;

namespace Eltador.MacInterop.ObjectiveC;

/// <summary>
/// An Objective-C object reached through its pointer. The wrapper holds one reference of its own
/// and gives it back on <see cref="Dispose"/> (not when it is collected: AppKit objects are let go
/// on the main thread only).
/// </summary>
public partial class Object : IDisposable
{
    internal const string ObjCLibrary = "/usr/lib/libobjc.A.dylib";

    /// <param name="handle">The object.</param>
    /// <param name="transferOwnership">True when the caller hands over a reference it owns (alloc/init, new, copy); otherwise the wrapper retains the object.</param>
    public Object(nint handle, bool transferOwnership)
    {
        Handle = handle;
        if (!transferOwnership && handle != 0)
        {
            Send(handle, "retain");
        }
    }

    public nint Handle { get; private set; }

    public void Dispose()
    {
        if (Handle != 0)
        {
            Send(Handle, "release");
            Handle = 0;
        }
    }

    /// <summary>A new instance of the class: [[name alloc] init], owned by the caller.</summary>
    internal static nint AllocInit(string className) => Send(Send(objc_getClass(className), "alloc"), "init");

    internal static nint Class(string name) => objc_getClass(name);

    internal static nint Selector(string name) => sel_registerName(name);

    internal static nint Send(nint receiver, string selector) => objc_msgSend(receiver, sel_registerName(selector));

    internal static nint Send(nint receiver, string selector, nint argument) => objc_msgSend(receiver, sel_registerName(selector), argument);

    /// <summary>An NSString of the text (autoreleased).</summary>
    internal static nint String(string text) => objc_msgSend_String(objc_getClass("NSString"), sel_registerName("stringWithUTF8String:"), text);

    /// <summary>The text of an NSString, or null for nil.</summary>
    internal static string? ToManagedString(nint nsString) =>
        nsString == 0 ? null : Marshal.PtrToStringUTF8(objc_msgSend(nsString, sel_registerName("UTF8String")));

    [LibraryImport(ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint objc_getClass(string name);

    [LibraryImport(ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint sel_registerName(string name);

    [LibraryImport(ObjCLibrary)]
    internal static partial nint objc_msgSend(nint receiver, nint selector);

    [LibraryImport(ObjCLibrary)]
    internal static partial nint objc_msgSend(nint receiver, nint selector, nint argument);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    internal static partial nint objc_msgSend(nint receiver, nint selector, nint argument1, nint argument2);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend", StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint objc_msgSend_String(nint receiver, nint selector, string argument);

    /// <summary>
    /// Turns an object pointer a native function returns into an <see cref="Object"/> (and back
    /// into its pointer for arguments). With the cookie "TransferOwnershipCookie" the native side
    /// hands over its reference; otherwise the wrapper takes one of its own.
    /// </summary>
    public sealed class MarshalToNativePointer(bool transferOwnership) : ICustomMarshaler
    {
        public static ICustomMarshaler GetInstance(string cookie) => new MarshalToNativePointer(cookie == "TransferOwnershipCookie");

        public object MarshalNativeToManaged(nint pNativeData) => new Object(pNativeData, transferOwnership);

        public nint MarshalManagedToNative(object managedObj) => ((Object)managedObj).Handle;

        public void CleanUpNativeData(nint pNativeData)
        {
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize() => -1;
    }
}
