/*
 * Answers the CAD's live-link request: connects the link to the viewer, then exports the open
 * document to it and keeps it in sync until the viewer ends the connection.
 */
using Chaos.Envision.LiveLink;
using Eltador.Cad;
using Eltador.Cad.RenderingSync;
using Eltador.Core.Logging;

namespace Chaos.Envision;

public class EnvisionLiveLinkStarter(ICad cad, IEnvisionLiveLink link, ILogger logger)
{
    public ICadRenderingSession? Session { get; private set; }

    public void Start()
    {
        cad.RenderingSync.StartEnvisionLiveLinkRequested += async (_, _) =>
        {
            var document = cad.Documents.ActiveDocument;
            await link.ConnectAsync(new LiveLinkMetadata(cad.Environment.HostBrandName, cad.Environment.SemanticHostVersion.Version,
                string.Empty, document?.Name ?? string.Empty, document?.Filepath ?? string.Empty));
            if (!link.IsConnected)
            {
                logger.LogWarning("The live-link viewer is not running");
                return;
            }
            Session = await cad.RenderingSync.ExportAndStartLiveSyncAsync(new EnvisionLiveViewport(link), ExportTarget.EnvisionLiveLink, CancellationToken.None);
        };
        link.ConnectionStateChanged += async (_, isConnected) =>
        {
            if (!isConnected && Session is { } session)
            {
                Session = null;
                await session.StopLiveSyncAsync();
            }
        };
    }
}
