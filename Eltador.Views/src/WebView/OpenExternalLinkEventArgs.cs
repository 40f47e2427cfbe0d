/*
 * Event data carrying the URI of a link to open externally.
 */
using System;

namespace Eltador.Views.WebView;

public class OpenExternalLinkEventArgs : EventArgs
{
    public OpenExternalLinkEventArgs(Uri link)
    {
        Link = link;
    }

    public Uri Link { get; }
}
