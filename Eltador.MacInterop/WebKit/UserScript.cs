/*
 * Creates WKUserScript objects. Create allocs the class and sends the init message with the script
 * text as an NSString. The owned pointer it gets back goes to the private constructor. That
 * constructor passes transferOwnership, so the base class does not retain the object a second
 * time.
 */
using System.Runtime.InteropServices;
using Eltador.MacInterop.ObjectiveC;

namespace Eltador.MacInterop.WebKit;

/// <summary>A script the web view injects into its pages (WKUserScript).</summary>
public sealed partial class UserScript : ObjectiveC.Object
{
    public enum UserScriptInjectionTime : long
    {
        AtDocumentStart = 0,
        AtDocumentEnd = 1,
    }

    private UserScript(nint handle)
        : base(handle, true)
    {
    }

    /// <summary>[[WKUserScript alloc] initWithSource:injectionTime:forMainFrameOnly:].</summary>
    public static UserScript Create(string source, UserScriptInjectionTime injectionTime, bool forMainFrameOnly) =>
        new(objc_msgSend_InitUserScript(Send(Class("WKUserScript"), "alloc"), Selector("initWithSource:injectionTime:forMainFrameOnly:"),
            String(source), (long)injectionTime, forMainFrameOnly));

    /// <summary>
    /// forMainFrameOnly is marshalled as a single byte to match Objective-C BOOL.
    /// </summary>
    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial nint objc_msgSend_InitUserScript(nint receiver, nint selector, nint source, long injectionTime, [MarshalAs(UnmanagedType.U1)] bool forMainFrameOnly);
}
