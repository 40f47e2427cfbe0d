/*
 * Event data carrying one message string received from the page.
 */
using System;

namespace Eltador.Views.WebView;

public class WebMessageReceivedEventArgs : EventArgs
{
    public WebMessageReceivedEventArgs(string data)
    {
        Data = data;
    }

    public string Data { get; }
}
