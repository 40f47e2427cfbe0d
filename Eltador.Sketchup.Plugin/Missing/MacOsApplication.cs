/*
 * Brings the host application to the front on macOS (NSApplication activateIgnoringOtherApps:),
 * so a window the plug-in opens is not left behind the host.
 */
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.Plugin;

public static class MacOsApplication
{
    private const string ObjectiveC = "/usr/lib/libobjc.dylib";

    [DllImport(ObjectiveC)] private static extern nint objc_getClass(string name);
    [DllImport(ObjectiveC)] private static extern nint sel_registerName(string name);
    [DllImport(ObjectiveC, EntryPoint = "objc_msgSend")] private static extern nint Send(nint receiver, nint selector);
    [DllImport(ObjectiveC, EntryPoint = "objc_msgSend")] private static extern void Send(nint receiver, nint selector, bool argument);

    public static void Activate()
    {
        if (!OperatingSystem.IsMacOS())
        {
            throw new PlatformNotSupportedException();
        }
        var application = Send(objc_getClass("NSApplication"), sel_registerName("sharedApplication"));
        Send(application, sel_registerName("activateIgnoringOtherApps:"), true);
    }
}
