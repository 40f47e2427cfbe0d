/*
 * Windows-only web view support built on the WebView2 control. The factory prepares the process
 * environment and a shared user data folder, then builds an adapter around a new control. The
 * adapter wires core events only once the control reports that initialization has completed, and
 * which handlers it wires depends on the options. Each public async method first awaits
 * EnsureCoreWebView2Async so it can be called before initialization. Browser events go back to the
 * host in three ways: new-window requests become OpenExternalLink, page messages become
 * WebMessageReceived as JSON text, and downloads are handed to the options' callback.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Controls;
using Eltador.FileSystem;
using Microsoft.Web.WebView2.Core;

namespace Eltador.Views.WebView;

[SupportedOSPlatform("windows")]
public class WebView2Factory : IWebViewFactory
{
    private readonly IApplicationDirectories _applicationDirectories;
    private readonly IFileSystemProvider _fileSystemProvider;

    public WebView2Factory(IApplicationDirectories applicationDirectories, IFileSystemProvider fileSystemProvider)
    {
        _applicationDirectories = applicationDirectories;
        _fileSystemProvider     = fileSystemProvider;
    }

    /// <summary>
    /// The environment variable is process-wide and is read when the browser environment starts, so
    /// it has to be set here, before the adapter's control initializes. It is only written when
    /// there are arguments, so outside QA mode any existing value is left alone.
    /// </summary>
    public IWebView CreateWebView(WebViewOptions options)
    {
        var additionalBrowserArgs = new StringBuilder();
        if (EnvironmentVariables.QaMode)
        {
            // The builder is still empty at this point, so no separator is added; the check lets
            // more arguments follow the same pattern.
            if (additionalBrowserArgs.Length > 0)
            {
                additionalBrowserArgs.Append(' ');
            }
            additionalBrowserArgs.Append("--remote-debugging-port=9222");
        }

        if (additionalBrowserArgs.Length > 0)
        {
            Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", additionalBrowserArgs.ToString());
        }

        return new WebView2Adapter(options, GetUserDataFolder());
    }

    /// <summary>
    /// Builds LocalUserData/WebView2/UserData and creates it if missing. It runs on every
    /// CreateWebView call, so every web view from this factory shares one browser profile folder.
    /// </summary>
    private string GetUserDataFolder()
    {
        var result = Path.Combine(_applicationDirectories.LocalUserData, "WebView2", "UserData");
        
        if (!_fileSystemProvider.Exists(result))
        {
            _fileSystemProvider.CreateDirectory(result);
        }

        return result;
    }
}

[SupportedOSPlatform("windows")]
public class WebView2Adapter : IWebView
{
    private readonly WebView2     _webView2;
    private readonly WebViewOptions _options;

    public event EventHandler<WebMessageReceivedEventArgs>? WebMessageReceived;
    public event EventHandler<OpenExternalLinkEventArgs>?   OpenExternalLink;
    
    public string? Url
    => _webView2.Source?.ToString();

    public Control? Control => _webView2;

    /// <summary>
    /// The user data folder goes into CreationProperties, which must be in place before the control
    /// creates its core. All core-dependent setup happens later in the initialization handler.
    /// </summary>
    public WebView2Adapter(WebViewOptions options, string userDataFolder)
    {
        _options = options;

        _webView2 = new()
        {
            CreationProperties = new()
            {
                UserDataFolder = userDataFolder
            }
        };

        // WebView2 does not expose its underlying CoreWebView2 until it has been initialized, so for
        // anything we need to do, it must be done after initialization is complete.
        _webView2.CoreWebView2InitializationCompleted += WebView2OnCoreWebView2InitializationCompleted;
    }

    /// <summary>
    /// Builds a GET request for the absolute URI and sets each supplied header on it. It sets the
    /// profile's preferred color scheme to Light before every navigation, then navigates with that
    /// request.
    /// </summary>
    public async Task NavigateAsync(Uri? source, System.Collections.Immutable.ImmutableDictionary<string, string>? requestHeaders = null)
    {
        await _webView2.EnsureCoreWebView2Async();

        var request = _webView2.CoreWebView2.Environment.CreateWebResourceRequest(source?.AbsoluteUri, "GET", null, null);
        
        requestHeaders?.ForEach(h => request.Headers.SetHeader(h.Key, h.Value));
        
        _webView2.CoreWebView2.Profile.PreferredColorScheme = CoreWebView2PreferredColorScheme.Light;
        
        _webView2.CoreWebView2.NavigateWithWebResourceRequest(request);
    }

    /// <summary>
    /// Sets the files of a page's file input through DevTools Protocol calls. DOM.getDocument
    /// supplies the root node id, and DOM.querySelector finds the input by its id attribute; for
    /// elementId "upload" the selector is input[id='upload']. The files are then cleared and set in
    /// two separate calls.
    /// </summary>
    public async Task SetFileInputAsync(string elementId, string[] files)
    {
        await _webView2.EnsureCoreWebView2Async();

        var document = System.Text.Json.Nodes.JsonNode.Parse(await _webView2.CoreWebView2.CallDevToolsProtocolMethodAsync("DOM.getDocument", "{}"));
        var querySelector = new { nodeId = document!["root"]!["nodeId"]!.GetValue<int>(), selector = $"input[id='{elementId}']" };
        var querySelectorParameter = System.Text.Json.JsonSerializer.Serialize(querySelector);
        var response = System.Text.Json.Nodes.JsonNode.Parse(await _webView2.CoreWebView2.CallDevToolsProtocolMethodAsync("DOM.querySelector", querySelectorParameter));
        var nodeId = (int?)response?["nodeId"];
        // A missing nodeId, or a nodeId of 0, means the selector matched nothing.
        if (nodeId == null || nodeId == 0)
        {
            throw new ArgumentException($"Could not locate an input element with ID '{elementId}'", nameof(elementId));
        }

        var clearFiles = new
        {
            // Sending an array containing a single empty string will instruct the page to clear any currently selected files.
            files = new string[] { "" },
            nodeId = nodeId,
        };
        var clearFilesParameter = System.Text.Json.JsonSerializer.Serialize(clearFiles);
        await _webView2.CoreWebView2.CallDevToolsProtocolMethodAsync("DOM.setFileInputFiles", clearFilesParameter);
        
        // The second call replaces the just-cleared selection with the given paths.
        var setFiles = new
        {
            files = files,
            nodeId = nodeId,
        };
        var setFilesParameter = System.Text.Json.JsonSerializer.Serialize(setFiles);
        await _webView2.CoreWebView2.CallDevToolsProtocolMethodAsync("DOM.setFileInputFiles", setFilesParameter);
    }

    /// <summary>
    /// The script's result is not returned to the caller.
    /// </summary>
    public async Task ExecuteScriptAsync(string script)
    {
        await _webView2.EnsureCoreWebView2Async();

        await _webView2.CoreWebView2
                       .ExecuteScriptAsync(script);
    }

    /// <summary>
    /// Posted as a plain string, so the page receives text rather than a parsed JSON value.
    /// </summary>
    public async Task SendMessageAsync(string data)
    {
        await _webView2.EnsureCoreWebView2Async();

        _webView2.CoreWebView2
                 .PostWebMessageAsString(data);
    }

    /// <summary>
    /// Unlike the other methods, this one does not await initialization, so the core must already
    /// exist when it is called.
    /// </summary>
    public void StartDevTools()
    {
        // Note that the WebView2 control must be expanded and visible,
        // which is currently not compatible with our usage here.

        _webView2.CoreWebView2.OpenDevToolsWindow();
    }

    /// <summary>
    /// Returns early if the sender is not the control or it has no core, for example after a failed
    /// initialization. Otherwise it attaches the handlers that the options call for. The message
    /// handler is attached in every case.
    /// </summary>
    private void WebView2OnCoreWebView2InitializationCompleted(object? sender, CoreWebView2InitializationCompletedEventArgs e)
    {
        if (sender is not WebView2 webView || webView.CoreWebView2 is not { } coreWebView)
        {
            return;
        }

        coreWebView.NewWindowRequested += OnNewWindowRequested;

        // When this option is set, every server certificate error is allowed.
        if (_options?.IgnoreCertificateErrors == true)
        {
            coreWebView.ServerCertificateErrorDetected += CoreWebView2OnServerCertificateErrorDetected;
        }

        if (!string.IsNullOrEmpty(_options?.ErrorHtml))
        {
            coreWebView.NavigationCompleted += OnNavigationComplete;

            // Disable the built-in error page so that when we navigate to our
            // own in-memory content, the browser focus remains in our client page.
            coreWebView.Settings.IsBuiltInErrorPageEnabled = false;
        }

        if (_options?.DownloadLocationCallback is not null)
        {
            _webView2.CoreWebView2.DownloadStarting += OnDownloadStarting;
        }
    
        // Channel messages from the browser to the rest of the app
        _webView2.CoreWebView2.WebMessageReceived += OnWebMessageReceived;
    }

    /// <summary>
    /// Every new-window request, such as target=_blank or window.open, is turned into an
    /// OpenExternalLink event. Marking it handled stops the browser from opening a window of its
    /// own.
    /// </summary>
    private void OnNewWindowRequested(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
    {
        OpenExternalLink?.Invoke(this, new OpenExternalLinkEventArgs(new Uri(e.Uri)));
        
        e.Handled = true;
    }

    private static void CoreWebView2OnServerCertificateErrorDetected(object? sender, CoreWebView2ServerCertificateErrorDetectedEventArgs e)
    {
        e.Action = CoreWebView2ServerCertificateErrorAction.AlwaysAllow;
    }

    /// <summary>
    /// Only a failed navigation whose status is not ConnectionAborted shows ErrorHtml. For example,
    /// an unresolved host shows the error page, while a successful load returns here.
    /// </summary>
    private void OnNavigationComplete(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // This check prevents infinite recursion; the navigation to our own string
        // will eventually lead to another NavigationCompleted event firing from which
        // we would navigate again, and so on forever...
        if (e is not { IsSuccess: false, WebErrorStatus: not CoreWebView2WebErrorStatus.ConnectionAborted } ||
            sender is not CoreWebView2 controlWebView)
        {
            return;
        }
        
        controlWebView.NavigateToString(_options?.ErrorHtml);
    }

    /// <summary>
    /// WebMessageAsJson encodes a string posted by the page as a JSON string literal, so hello
    /// arrives as "hello" with the quotes included.
    /// </summary>
    private void OnWebMessageReceived(object? o, CoreWebView2WebMessageReceivedEventArgs e)
    {
        WebMessageReceived?.Invoke(this, new WebMessageReceivedEventArgs(e.WebMessageAsJson));
    }

    /// <summary>
    /// The deferral keeps the download waiting until the host's callback chooses a path. The work
    /// is posted to the current SynchronizationContext, which must not be null, so the callback
    /// runs after this handler has returned. Setting Handled suppresses the default download UI.
    /// The callback gets the suggested file name, which is the file-name part of ResultFilePath,
    /// and a continuation. That continuation sets Cancel and ResultFilePath and then completes the
    /// deferral, so the download stays pending until it runs.
    /// </summary>
    private void OnDownloadStarting(object? sender, CoreWebView2DownloadStartingEventArgs args)
    {
        var deferral = args.GetDeferral();

        System.Threading.SynchronizationContext.Current!
                   .Post(_ =>
                         {
                             args.Handled = true;
                             var fileName = System.IO.Path.GetFileName(args.ResultFilePath);

                             _options.DownloadLocationCallback!(fileName, (filePath, cancel) =>
                                                                          {
                                                                              args.Cancel = cancel;
                                                                              args.ResultFilePath = filePath;
                                                                              deferral.Complete();
                                                                          });
                         }, null);
    }
}
