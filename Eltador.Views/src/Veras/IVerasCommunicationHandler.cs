/*
 * Creates web views and communication sessions for Veras, is disposable, and signals termination.
 */
using System;
using Eltador.Views.WebView;

namespace Eltador.Views.Veras
{
    public interface IVerasCommunicationHandler : IDisposable
    {
        event EventHandler Terminated;

        IWebView CreateWebView(DownloadLocationCallback downloadLocationCallback);

        IVerasCommunicationSession CreateSession(IWebView webView);
    }
}
