/*
 * Asks for a download location, and the answer comes back through the callback.
 */
using System;

namespace Eltador.Views.WebView
{
    public delegate void DownloadLocationCallback(string suggestedFileName, Action<string, bool> callback);
}
