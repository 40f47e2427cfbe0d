/*
 * Reads the mouse position by sending mouseLocation to the NSEvent class through the Objective-C
 * runtime. The class and selector are looked up by name on every read.
 */
using System.Runtime.InteropServices;
using Eltador.MacInterop.CoreGraphics;

namespace Eltador.MacInterop.AppKit;

/// <summary>AppKit's NSEvent class.</summary>
public static partial class Event
{
    private const string ObjCLibrary = "/usr/lib/libobjc.A.dylib";

    /// <summary>The mouse location in screen coordinates, Y measured up from the bottom ([NSEvent mouseLocation]).</summary>
    public static Point MouseLocation =>
        objc_msgSend_Point(objc_getClass("NSEvent"), sel_registerName("mouseLocation"));

    [LibraryImport(ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint objc_getClass(string name);

    [LibraryImport(ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint sel_registerName(string name);

    /// <summary>
    /// The return type is declared as Point so the two doubles come back by value.
    /// </summary>
    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial Point objc_msgSend_Point(nint receiver, nint selector);
}
