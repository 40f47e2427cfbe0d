/*
 * Hosts a macOS WebKit view inside Avalonia as a native control and exposes it through IWebView.
 * The constructor creates the native view and registers managed callbacks for download locations,
 * external links and web messages through the factory's static helpers, optionally injecting a
 * user script. Navigation, scripts and outgoing messages go to the native view synchronously, and
 * each returns an already completed task. Native callbacks come back as the WebMessageReceived and
 * OpenExternalLink events or as calls to the download callback. The host serves as its own
 * platform handle, wrapping the view's NSView pointer.
 */
using System;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform;
using Avalonia.Rendering;
using Eltador.MacInterop;
using Eltador.MacInterop.Foundation;
using Eltador.MacInterop.WebKit;
using IPlatformHandle = Avalonia.Platform.IPlatformHandle;

namespace Eltador.Views.WebView
{
    [SupportedOSPlatform("macos")]
    public partial class WkWebViewFactory : IWebViewFactory
    {
        private partial class WkWebViewHost : NativeControlHost, IWebView, IPlatformHandle,
            INativeControlHostDestroyableControlHandle
        {
            /// <summary>
            /// Callbacks are stored in fields before they are handed to native code, which keeps
            /// them reachable for as long as the host is.
            /// </summary>
            public WkWebViewHost(WebViewOptions options)
            {
                _webView = new Eltador.MacInterop.WebKit.WebView(default(Eltador.MacInterop.CoreGraphics.Rect));
                _chooseDownloadLocationCallback = PickDownloadLocation;
                _openUrlCallback = OpenUrl;
                // With null options there is no error page, certificate errors are not ignored,
                // and no download callback is set.
                _navigationDelegate = ConfigureWebKit(_webView.ViewHandle, options?.ErrorHtml ?? string.Empty, 
                    options?.IgnoreCertificateErrors ?? false, _chooseDownloadLocationCallback, _openUrlCallback, null);
                // The page-side message handler is registered as "webview" unless the options give
                // another name.
                var messageHandler = options?.WebMessageHandlerName ?? "webview";
                _downloadLocationCallback = options?.DownloadLocationCallback;
                _webMessageHandler = OnWebMessageReceived;
                ConfigureWebMessageReceiver(_webView.ViewHandle, messageHandler, _webMessageHandler);
                var format = options?.WebMessageSendJsFormat;
                // The send format is parsed once here; without one, SendMessageAsync throws
                // instead of sending.
                _sendMessageJavascriptFormat = format != null ? CompositeFormat.Parse(format) : null;
                var userScript = options?.UserScript;
                // The script is injected at document start through the configuration's user
                // content controller. If either the configuration or the controller is null, no
                // script is added.
                if (userScript != null)
                {
                    _webView.Configuration?.UserContentController
                        ?.AddUserScript(UserScript.Create(userScript, UserScript.UserScriptInjectionTime.AtDocumentStart, 
                            true));
                }
            }

            /// <summary>
            /// The host itself is returned as the native handle, with Handle and HandleDescriptor
            /// describing the NSView.
            /// </summary>
            protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent) => this;
            
            public event EventHandler<WebMessageReceivedEventArgs> WebMessageReceived;
            public event EventHandler<OpenExternalLinkEventArgs> OpenExternalLink;
            public string Url => _webView.Url?.ToString();
            public Control Control => this;
            
            public Task NavigateAsync(Uri source, ImmutableDictionary<string, string> requestHeaders = null) 
            {
                // A null source loads about:blank, and every header is added before the request is
                // loaded. The returned task does not wait for the page to finish loading.
                var request = new MutableUrlRequest(source ?? EmptyAddress);
                requestHeaders?.ForEach(h => request.AddValue(h.Key, h.Value));
                _webView.LoadRequest(request);
                return Task.CompletedTask;
            }

            public Task SetFileInputAsync(string elementId, string[] files)
            {
                // Exactly one file is accepted: Single throws for an empty array and for two or
                // more paths.
                WkWebViewFactory.SetFileInput(Handle, elementId, files.Single());
                return Task.CompletedTask;
            }

            public Task SendMessageAsync(string data)
            {
                if (_sendMessageJavascriptFormat == null)
                {
                    throw new NotSupportedException("WebViewOptions.WebMessageSendJsFormat is not defined so " +
                        "sending messages is not supported.");
                }

                // data fills the format's placeholder using the invariant culture; a format of the
                // form f({0}) sends f(data) to the page.
                WkWebViewFactory.EvaluateJavaScript(_webView.ViewHandle, 
                    string.Format(CultureInfo.InvariantCulture, _sendMessageJavascriptFormat, data));
                return Task.CompletedTask;
            }

            public Task ExecuteScriptAsync(string script)
            {
                WkWebViewFactory.EvaluateJavaScript(_webView.ViewHandle, script);
                return Task.CompletedTask;
            }

            public void StartDevTools()
            {
                _webView.SetInspectable(true);
            }

            public void Destroy()
            {
                // Keeps the navigation delegate from being collected before Destroy is called.
                GC.KeepAlive(_navigationDelegate);
            }

            private void OnWebMessageReceived(string e)
            {
                WebMessageReceived?.Invoke(this, new WebMessageReceivedEventArgs(e));
            }
            
            private void PickDownloadLocation(string suggestedFilename)
            {
                // Without a download callback the download is cancelled.
                if (_downloadLocationCallback == null)
                {
                    WkWebViewFactory.SetDownloadLocation(_webView.ViewHandle, "", true);
                    return;
                }
                // The callback receives the suggested name and a continuation that reports the
                // chosen path, or cancellation, back to the native view.
                _downloadLocationCallback.Invoke(suggestedFilename, (filePath, cancel) =>
                    WkWebViewFactory.SetDownloadLocation(_webView.ViewHandle, filePath, cancel));
            }

            private void OpenUrl(string url)
            {
                // new Uri throws for a string that is not a valid absolute URI, so the event is
                // raised only for parsable addresses.
                OpenExternalLink?.Invoke(this, new OpenExternalLinkEventArgs(new Uri(url)));
            }

            static WkWebViewHost()
            {
                EmptyAddress = new Uri("about:blank");
            }

            public nint Handle => _webView.ViewHandle;
            public string HandleDescriptor => "NSView";
        }
    }
}
