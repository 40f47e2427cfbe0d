/*
 * Hosts a native macOS web view inside an Avalonia control, returning itself as the platform
 * handle so the native view pointer is exposed through Handle. The constructor creates the view
 * and passes WebKit setup delegates that call back into this object for downloads, external links
 * and file choosing. It also registers a message receiver that raises WebMessageReceived.
 * Page-scripting calls go through EvaluateJavaScript and finish at once. SetFileInputAsync stores
 * paths that the next file-chooser request consumes instead of asking the application.
 */
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform;
using System;
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Eltador.MacInterop;
using Eltador.MacInterop.CoreGraphics;
using Eltador.MacInterop.Foundation;
using Eltador.MacInterop.WebKit;

namespace Eltador.Views.WebView;

/// <summary>
/// Factory for creating WKWebView instances.
/// </summary>
[SupportedOSPlatform("macos")]
public partial class WkWebViewFactory : IWebViewFactory
{
    private partial class WkWebViewHost : NativeControlHost, IWebView, IPlatformHandle, INativeControlHostDestroyableControlHandle
    {
        /// <summary>
        /// Fallback target when NavigateAsync receives a null source.
        /// </summary>
        private static readonly Uri EmptyAddress = new("about:blank");

        private readonly Eltador.MacInterop.WebKit.WebView _webView;
        /// <summary>
        /// Returned by ConfigureWebKit; Destroy passes it to GC.KeepAlive, so it stays reachable at
        /// least until the host is destroyed.
        /// </summary>
        private readonly Eltador.MacInterop.ObjectiveC.Object _navigationDelegate;
        private readonly DownloadLocationCallback? _downloadLocationCallback;
        private readonly PickFilesForUploadCallback? _pickFilesForUploadCallback;
        /// <summary>
        /// These delegates are kept in fields so the instances handed to native setup stay
        /// referenced for the host's lifetime.
        /// </summary>
        private readonly ChooseDownloadLocationCallback _chooseDownloadLocationCallback;
        private readonly OpenUrlCallback _openUrlCallback;
        private readonly ChooseFilesToUploadCallback _chooseFilesToUploadCallback;
        private readonly WebMessageReceivedCallback _webMessageHandler;
        /// <summary>
        /// Null when no send format was configured, in which case SendMessageAsync throws.
        /// </summary>
        private readonly CompositeFormat? _sendMessageJavascriptFormat;
        /// <summary>
        /// Set by SetFileInputAsync and cleared by OpenFilePicker after a single use.
        /// </summary>
        private string[]? _pendingFilesUpload;

        protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
        {
            return this;
        }

        public event EventHandler<WebMessageReceivedEventArgs>? WebMessageReceived;

        public event EventHandler<OpenExternalLinkEventArgs>? OpenExternalLink;

        public WkWebViewHost(WebViewOptions? options)
        {
            // The view starts with an empty frame.
            _webView = new Eltador.MacInterop.WebKit.WebView(default(Rect));
            _chooseDownloadLocationCallback = PickDownloadLocation;
            _openUrlCallback = OpenUrl;
            _chooseFilesToUploadCallback = OpenFilePicker;
            // Missing options fall back to an empty error page and to not ignoring certificate
            // errors.
            _navigationDelegate = ConfigureWebKit(
                _webView.ViewHandle,
                options?.ErrorHtml ?? string.Empty,
                options?.IgnoreCertificateErrors ?? false,
                _chooseDownloadLocationCallback,
                _openUrlCallback,
                _chooseFilesToUploadCallback);

            var receiverName = options?.WebMessageHandlerName ?? "webview";
            _downloadLocationCallback = options?.DownloadLocationCallback;
            _pickFilesForUploadCallback = options?.PickFilesForUploadCallback;
            _webMessageHandler = OnWebMessageReceived;
            ConfigureWebMessageReceiver(_webView.ViewHandle, receiverName, _webMessageHandler);
            // Parsing once here means a malformed format throws during construction rather than on
            // every send.
            _sendMessageJavascriptFormat = options?.WebMessageSendJsFormat is { } format
                ? CompositeFormat.Parse(format)
                : null;

            var userScript = options?.UserScript;
            if (userScript is not null)
            {
                // Injected at document start; if the configuration or content controller is null,
                // the script is skipped without error.
                _webView.Configuration?.UserContentController?.AddUserScript(
                    UserScript.Create(userScript, UserScript.UserScriptInjectionTime.AtDocumentStart, true));
            }
        }

        public Task NavigateAsync(Uri source,
            ImmutableDictionary<string, string>? requestHeaders = default)
        {
            // A null source loads about:blank instead of failing.
            var request = new MutableUrlRequest(source ?? EmptyAddress);
            requestHeaders?.ForEach(h => request.AddValue(h.Key, h.Value));
            _webView.LoadRequest(request);
            // The task completes as soon as the load is requested, not when the page finishes
            // loading.
            return Task.CompletedTask;
        }

        public Task SetFileInputAsync(string elementId, string[] files)
        {
            _pendingFilesUpload = files;
            // JSON serialization turns the id into a quoted, escaped JavaScript string literal, so
            // an id such as a"b becomes "a\"b". Clearing the value before clicking lets the same
            // files be chosen again.
            var script = "var element = document.getElementById(" + JsonSerializer.Serialize(elementId) + "); element.value = null; element.click();";
            EvaluateJavaScript(_webView.ViewHandle, script);
            return Task.CompletedTask;
        }

        public Task SendMessageAsync(string data)
        {
            if (_sendMessageJavascriptFormat is null)
                throw new NotSupportedException("WebViewOptions.WebMessageSendJsFormat is not defined so sending messages is not supported.");
            // The data is inserted unescaped into the placeholder, so with a format of
            // receive({0}) and data 42 the script is receive(42). Callers must pass text that is
            // valid JavaScript at that position.
            EvaluateJavaScript(_webView.ViewHandle, string.Format(CultureInfo.InvariantCulture, _sendMessageJavascriptFormat, data));
            return Task.CompletedTask;
        }

        public Task ExecuteScriptAsync(string script)
        {
            EvaluateJavaScript(_webView.ViewHandle, script);
            return Task.CompletedTask;
        }

        public void StartDevTools()
        {
            _webView.SetInspectable(true);
        }

        public string? Url => _webView.Url?.ToString();

        public Control Control => this;
        public IntPtr Handle => _webView.ViewHandle;
        public string HandleDescriptor => "NSView";

        public void Destroy()
        {
            GC.KeepAlive(_navigationDelegate);
        }

        private void OnWebMessageReceived(string e) => WebMessageReceived?.Invoke(this, new WebMessageReceivedEventArgs(e));

        private void PickDownloadLocation(string suggestedFilename)
        {
            // The app callback gets the suggested name and a continuation to call with the path
            // and a cancel flag. Without a callback, the download is cancelled with an empty path.
            if (_downloadLocationCallback is { } callback)
                callback(suggestedFilename, (filePath, cancel) => SetDownloadLocation(_webView.ViewHandle, filePath, cancel));
            else
                SetDownloadLocation(_webView.ViewHandle, "", true);
        }

        /// <summary>
        /// new Uri throws on a string that is not an absolute URI.
        /// </summary>
        private void OpenUrl(string url) => OpenExternalLink?.Invoke(this, new OpenExternalLinkEventArgs(new Uri(url)));

        private void OpenFilePicker()
        {
            if (_pendingFilesUpload is not null)
            {
                // The paths are copied to a local and then cleared, so they answer only one
                // chooser request.
                var files = _pendingFilesUpload;
                UploadFiles(_webView.ViewHandle, files, files.Length);
                _pendingFilesUpload = null;
            }
            else
            {
                if (_pickFilesForUploadCallback is { } callback)
                    callback(filePaths => UploadFiles(_webView.ViewHandle, filePaths, filePaths.Length));
                else
                    UploadFiles(_webView.ViewHandle, [], 0);
            }
        }
    }
}
