/*
 * Abstracts an embedded web view: navigation with optional headers, file inputs, messaging, script
 * execution and dev tools, with events for incoming messages and external links.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace Eltador.Views.WebView
{
    public interface IWebView
    {
        event EventHandler<WebMessageReceivedEventArgs> WebMessageReceived;

        event EventHandler<OpenExternalLinkEventArgs> OpenExternalLink;

        string Url { get; }
        Task NavigateAsync(Uri source, ImmutableDictionary<string, string> requestHeaders = null);

        Task SetFileInputAsync(string elementId, string[] files);

        Task SendMessageAsync(string data);

        Task ExecuteScriptAsync(string script);

        void StartDevTools();
    }

    /// <summary>
    /// Delegate that hands picked file paths back through its callback.
    /// </summary>
    public delegate void PickFilesForUploadCallback(Action<string[]> callback);
}
