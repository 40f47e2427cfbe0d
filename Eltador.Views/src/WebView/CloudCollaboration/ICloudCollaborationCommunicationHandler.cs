/*
 * Creates a cloud collaboration web view with fallback error HTML, reloads or exits it, and raises
 * events for state changes, upload, external links and exit.
 */
using System;
using System.Threading.Tasks;

namespace Eltador.Views.WebView.CloudCollaboration
{
    public interface ICloudCollaborationCommunicationHandler
    {
        event EventHandler<CloudCollaborationStateChangedEventArgs> StateChanged;

        event EventHandler UploadToCollaboration;

        event EventHandler<OpenExternalLinkEventArgs> OpenExternalLink;

        event EventHandler Exit;

        IWebView CreateWebView(string errorHtml);

        Task ReloadPageAsync();

        Task RequestExitAsync();
    }
}
