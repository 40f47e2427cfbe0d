/*
 * macOS-only factory that creates WkWebViewHost instances. It declares the native entry points in
 * libEltador.WebViewInterop and the callback signatures they accept. Strings cross the boundary as
 * UTF-8.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;
using Avalonia.Controls;
using Eltador.MacInterop;
using ObjectiveC = Eltador.MacInterop.ObjectiveC;

namespace Eltador.Views.WebView;

[SupportedOSPlatform("macos")]
public partial class WkWebViewFactory : IWebViewFactory
{
    /// <summary>
    /// The returned native object is wrapped by the ObjectiveC.Object custom marshaler using the
    /// cookie shown. Each option and callback passed here may be null.
    /// </summary>
    [DllImport("libEltador.WebViewInterop")]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ObjectiveC.Object.MarshalToNativePointer), MarshalCookie = "TransferOwnershipCookie")]
    private static extern ObjectiveC.Object ConfigureWebKit(nint webKit,
                                                            [MarshalAs(UnmanagedType.LPUTF8Str)] string? errorHtml,
                                                            bool ignoreCertificateErrors,
                                                            ChooseDownloadLocationCallback? downloadLocationCallback,
                                                            OpenUrlCallback? openUrlCallback
                                                          , ChooseFilesToUploadCallback? uploadCallback);

    [DllImport("libEltador.WebViewInterop")]
    private static extern void SetDownloadLocation(nint webKit, [MarshalAs(UnmanagedType.LPUTF8Str)] string filePath, bool cancel);

    /// <summary>
    /// The paths go through Utf8StringArrayMarshaller, which turns null entries into null pointers
    /// and an empty array into a null pointer. The count is passed separately.
    /// </summary>
    [DllImport("libEltador.WebViewInterop")]
    private static extern void UploadFiles(nint webKit, [MarshalUsing(typeof(Utf8StringArrayMarshaller))] string[] filePaths, int count);
    
    [DllImport("libEltador.WebViewInterop")]
    private static extern void ConfigureWebMessageReceiver(nint webKit, [MarshalAs(UnmanagedType.LPUTF8Str)] string? receiveMessageHandlerName, WebMessageReceivedCallback? callback);

    [DllImport("libEltador.WebViewInterop")]
    private static extern void EvaluateJavaScript(nint webKit, [MarshalAs(UnmanagedType.LPUTF8Str)] string code);
    
    public IWebView CreateWebView(WebViewOptions options) => new WkWebViewHost(options);

    /// <summary>
    /// Delegates passed to these imports become native function pointers, which stay valid only
    /// while the managed delegate remains reachable.
    /// </summary>
    private delegate void ChooseDownloadLocationCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string suggestedFilename);
    private delegate void ChooseFilesToUploadCallback();
    private delegate void OpenUrlCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string url);
    private delegate void WebMessageReceivedCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string message);
}
