/*
 * Builds web views set up for Veras and wraps a given web view in a new communication session that
 * gets this handler's project settings, dispatcher and shell executor. Callers create the web view
 * first and then pass it to CreateSession. Disposing the handler only raises Terminated for its
 * subscribers.
 */
using System;
using Eltador.ViewModels;
using Eltador.Views.WebView;
using JetBrains.Annotations;

namespace Eltador.Views.Veras;

/// <summary>
///     Handles communication with the respective platform-specific feature.
/// </summary>
public class VerasCommunicationHandler : IVerasCommunicationHandler
{
    private readonly IWebViewFactory _webViewFactory;
    private readonly IProjectSettings _projectSettings;
    private readonly IDispatcher _dispatcher;
    private readonly ShellExecutor _shellExecutor;

    public VerasCommunicationHandler(
        IWebViewFactory webViewFactory,
        IProjectSettings projectSettings,
        IDispatcher dispatcher,
        ShellExecutor shellExecutor)
    {
        _webViewFactory = webViewFactory;
        _projectSettings = projectSettings;
        _dispatcher = dispatcher;
        _shellExecutor = shellExecutor;
    }

    public event EventHandler? Terminated;

    /// <summary>
    /// Nothing held here is released; disposing only notifies Terminated subscribers, and each
    /// further call raises the event again.
    /// </summary>
    public void Dispose()
    {
        RaiseTerminated();
    }

    public IWebView CreateWebView([NotNull] DownloadLocationCallback downloadLocationCallback)
    {
        var options = new WebViewOptions
        {
            // Veras uses this name in its <see cref="WebMessageReceivedEventArgs"> implementation for sending the message. 
            WebMessageHandlerName = OperatingSystem.IsMacOS() ? "veras" : null,
            DownloadLocationCallback = downloadLocationCallback
        };

        return _webViewFactory.CreateWebView(options);
    }

    /// <summary>
    /// Each call returns a fresh session that the handler keeps no reference to, so the caller owns
    /// its lifetime.
    /// </summary>
    public IVerasCommunicationSession CreateSession(IWebView webView) =>
        new VerasCommunicationSession(webView, _projectSettings, _dispatcher, _shellExecutor);

    private void RaiseTerminated() => Terminated?.Invoke(this, EventArgs.Empty);
}
