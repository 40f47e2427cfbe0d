/*
 * Answers the CAD's live-link request: connects the link to the viewer (with the host, the
 * product's version and the document), then exports the open document to it with its views and
 * keeps both in sync: the views' changes are sent, a switch to another document starts over on
 * that document, and the viewer ending the connection stops the session. A viewer refusing the
 * connection is told to the user through the CAD's message box.
 */
using Autofac;
using Chaos.Envision.LiveLink;
using Eltador.Cad;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Views;
using Eltador.Core.Logging;
using Eltador.Versioning.Adapter;

namespace Chaos.Envision;

/// <summary>Shows a message to the user in the CAD's message box.</summary>
public delegate void ShowCadMessage(string message);

public class EnvisionLiveLinkStarter(ICad cad, IEnvisionLiveLink link, IVersionReader versionReader, ILogger logger, ShowCadMessage showMessage) : IStartable
{
    public ICadRenderingSession? Session { get; private set; }

    private bool IsSyncing => Session != null && link.IsConnected;

    public void Start()
    {
        cad.RenderingSync.StartEnvisionLiveLinkRequested += async (_, _) =>
        {
            var document = cad.Documents.ActiveDocument;
            try
            {
                await link.ConnectAsync(new LiveLinkMetadata(cad.Environment.HostBrandName, cad.Environment.SemanticHostVersion.Version,
                    versionReader.ReadTechnicalVersion(), document?.Name ?? string.Empty, document?.Filepath ?? string.Empty));
            }
            catch (ConnectionRejectedException ex)
            {
                showMessage(ex.Message);
                return;
            }
            if (!link.IsConnected)
            {
                logger.LogWarning("The live-link viewer is not running");
                return;
            }
            await ExportAsync();
        };
        cad.Documents.ActiveDocumentChanged += async (_, e) =>
        {
            if (!IsSyncing)
                return;
            try
            {
                await Session!.StopLiveSyncAsync();
                Session = null;
                if (e.ActiveDocument != null)
                    await ExportAsync();
            }
            catch (Exception ex)
            {
                logger.LogException(ex, "The live link could not follow the document switch", LogLevel.Error);
            }
        };
        cad.Views.ViewAdded += async (_, e) => await SendViewAsync(e.View, link.AddView);
        cad.Views.ViewChanged += async (_, e) =>
        {
            var isRenamed = e.OldName != null && e.OldName != e.View.Name;
            if (isRenamed && IsSyncing)
                link.RemoveView(e.OldName!);
            await SendViewAsync(e.View, isRenamed ? link.AddView : link.UpdateView);
        };
        cad.Views.ViewRemoved += (_, e) =>
        {
            if (IsSyncing)
                link.RemoveView(e.View.Name);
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

    private async Task ExportAsync()
    {
        Session = await cad.RenderingSync.ExportAndStartLiveSyncAsync(new EnvisionLiveViewport(link), ExportTarget.EnvisionLiveLink, CancellationToken.None);
        ICadView[] views;
        try
        {
            views = await cad.Views.GetAllViewsAsync(cad.Documents.ActiveDocument!);
        }
        catch (Exception ex)
        {
            logger.LogException(ex, "The document's views could not be read", LogLevel.Error);
            return;
        }
        foreach (var view in views)
            await SendViewAsync(view, link.AddView);
        if (views.Length > 0)
            link.FinishUpdate();
    }

    /// <summary>A view by its name (the viewer removes views by name) with its camera, if it keeps one.</summary>
    private async Task SendViewAsync(ICadView view, Action<CyreLor.View, CancellationToken> send)
    {
        if (!IsSyncing)
            return;
        try
        {
            var message = new CyreLor.View { Name = view.Name, PersistentId = view.Name };
            if (await view.GetCameraAsync() is { } camera)
                message.Camera = EnvisionLiveViewport.ToCamera(camera);
            send(message, CancellationToken.None);
        }
        catch (Exception ex)
        {
            logger.LogException(ex, $"The view {view.Name} could not be sent", LogLevel.Error);
        }
    }
}
