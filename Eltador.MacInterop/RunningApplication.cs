/*
 * Finds running programs by bundle identifier and brings them forward through raw objc_msgSend
 * bindings. The static lookup turns the identifier into an NSString and asks NSRunningApplication
 * for matching instances. It then copies each element of the returned NSArray into a wrapper.
 * ActivateWithOptions sends activateWithOptions: to a wrapper's stored pointer.
 */
using System.Runtime.InteropServices;

namespace Eltador.MacInterop.AppKit;

/// <summary>AppKit's NSRunningApplication: another running program, found by its bundle identifier.</summary>
public partial class RunningApplication
{
    private const string ObjCLibrary = "/usr/lib/libobjc.A.dylib";

    /// <summary>
    /// The pointer is stored exactly as objectAtIndex: returned it. The constructor sends no
    /// retain.
    /// </summary>
    private readonly nint _handle;

    private RunningApplication(nint handle)
    {
        _handle = handle;
    }

    /// <summary>
    /// As a flags enum, the options combine with |, so both together give 3. The ulong base matches
    /// the 64-bit NSUInteger the message takes.
    /// </summary>
    [Flags]
    public enum ActivationOptions : ulong
    {
        ActivateAllWindows = 1 << 0,
        ActivateIgnoringOtherApps = 1 << 1,
    }

    /// <summary>[NSRunningApplication runningApplicationsWithBundleIdentifier:].</summary>
    public static IEnumerable<RunningApplication> RunningApplicationsWithBundleIdentifier(string bundleIdentifier)
    {
        var identifier = objc_msgSend_String(objc_getClass("NSString"), sel_registerName("stringWithUTF8String:"), bundleIdentifier);
        var array = objc_msgSend_Pointer(objc_getClass("NSRunningApplication"), sel_registerName("runningApplicationsWithBundleIdentifier:"), identifier);
        // count returns an NSUInteger in the pointer-sized return register. It is read as nint and
        // widened to long for the loop.
        var count = (long)objc_msgSend(array, sel_registerName("count"));
        var applications = new List<RunningApplication>();
        for (long index = 0; index < count; index++)
        {
            // objectAtIndex: takes an NSUInteger, which is why the index is cast to nuint. Indices
            // run from 0 to count − 1, so an empty array yields an empty list.
            applications.Add(new RunningApplication(objc_msgSend_Index(array, sel_registerName("objectAtIndex:"), (nuint)index)));
        }
        return applications;
    }

    /// <summary>[NSRunningApplication activateWithOptions:].</summary>
    public bool ActivateWithOptions(ActivationOptions options) =>
        objc_msgSend_Options(_handle, sel_registerName("activateWithOptions:"), (ulong)options) != 0;

    [LibraryImport(ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint objc_getClass(string name);

    [LibraryImport(ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint sel_registerName(string name);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial nint objc_msgSend(nint receiver, nint selector);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend", StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint objc_msgSend_String(nint receiver, nint selector, string value);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial nint objc_msgSend_Pointer(nint receiver, nint selector, nint value);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial nint objc_msgSend_Index(nint receiver, nint selector, nuint index);

    /// <summary>
    /// The BOOL result comes back as one byte. ActivateWithOptions treats any nonzero value as
    /// true.
    /// </summary>
    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial byte objc_msgSend_Options(nint receiver, nint selector, ulong options);
}
