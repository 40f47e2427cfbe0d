using System.Runtime.InteropServices;
using Eltador.MacInterop.CoreGraphics;
using Eltador.MacInterop.Foundation;
using Eltador.MacInterop.ObjectiveC;

namespace Eltador.MacInterop.WebKit;

/// <summary>A WebKit web view (WKWebView) with a configuration of its own.</summary>
public sealed partial class WebView : ObjectiveC.Object
{
    public WebView(Rect frame)
        : base(Create(frame), true)
    {
    }

    private static nint Create(Rect frame)
    {
        var configuration = AllocInit("WKWebViewConfiguration");
        var webView = objc_msgSend_InitWithFrame(Send(Class("WKWebView"), "alloc"), Selector("initWithFrame:configuration:"), frame, configuration);
        // The web view copies the configuration it is given.
        Send(configuration, "release");
        return webView;
    }

    /// <summary>The NSView to host.</summary>
    public nint ViewHandle => Handle;

    public WebViewConfiguration? Configuration =>
        Send(Handle, "configuration") is var configuration and not 0 ? new WebViewConfiguration(configuration) : null;

    /// <summary>The address of the page shown, or null before the first navigation.</summary>
    public Uri? Url =>
        ToManagedString(Send(Send(Handle, "URL"), "absoluteString")) is { } url ? new Uri(url) : null;

    public void LoadRequest(MutableUrlRequest request) => Send(Handle, "loadRequest:", request.Handle);

    /// <summary>Lets the Safari Web Inspector attach to this view (macOS 13.3 and later).</summary>
    public void SetInspectable(bool inspectable) => objc_msgSend_Bool(Handle, Selector("setInspectable:"), inspectable);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial nint objc_msgSend_InitWithFrame(nint receiver, nint selector, Rect frame, nint configuration);

    [LibraryImport(ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial void objc_msgSend_Bool(nint receiver, nint selector, [MarshalAs(UnmanagedType.U1)] bool value);
}

/// <summary>The configuration of a web view (WKWebViewConfiguration).</summary>
public sealed class WebViewConfiguration(nint handle) : ObjectiveC.Object(handle, false)
{
    public UserContentController? UserContentController =>
        Send(Handle, "userContentController") is var controller and not 0 ? new UserContentController(controller) : null;
}

/// <summary>The scripts and message handlers of a web view's pages (WKUserContentController).</summary>
public sealed class UserContentController(nint handle) : ObjectiveC.Object(handle, false)
{
    public void AddUserScript(UserScript userScript) => Send(Handle, "addUserScript:", userScript.Handle);
}
