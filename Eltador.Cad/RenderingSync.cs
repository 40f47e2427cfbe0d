/*
 * Declares how the renderer side drives a CAD host. ICadRenderingSync raises request events, and
 * ExportAndStartLiveSyncAsync exports to a live viewport and returns an ICadRenderingSession whose
 * methods act on that session. The enums choose the export target, how often live updates flow and
 * whether capture is on. Export progress travels as ProgressInfo through a disposable
 * IExportProgress.
 */
using Eltador.Cad.Assets;
using Eltador.Cad.Bim;
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.Cad.Views;
using Eltador.Events;

namespace Eltador.Cad.RenderingSync
{


public interface ICadRenderingSync
{
    event EventHandler<AsyncEventArgs>? StartRendererRequested;
    event EventHandler<AsyncEventArgs>? StartEnvisionLiveLinkRequested;
    event EventHandler<AsyncEventArgs>? OpenDocumentPanelRequested;
    /// <summary>
    /// RemoteCadConsumer calls this with ExportTarget.Eltador and CancellationToken.None and keeps
    /// the returned session.
    /// </summary>
    Task<ICadRenderingSession> ExportAndStartLiveSyncAsync(ILiveViewport viewport, ExportTarget exportTarget, CancellationToken cancellationToken);
    Task PreselectViewForNextStartAsync(ICadView view);
    Task SetGraphicsOverrideStateAsync(bool isEnabled);
    /// <summary>
    /// Ends every live sync at once, whereas StopLiveSyncAsync ends a single session.
    /// </summary>
    Task StopAllLiveSyncAsync();
}

public interface ICadRenderingSession
{
    Task StopLiveSyncAsync();
    Task ExportViewportAsync();
    Task ExportDocumentAsync(ICadDocument document);
    Task ExportViewAsync(ICadView view);
    Task SetExportTargetAsync(ExportTarget exportTarget);
    Task SetReportedViewAsync(ICadView view);
    Task SetCaptureStateAsync(CaptureState captureState);
    Task SetLiveUpdatesRestrictionAsync(LiveUpdatesRestriction liveUpdatesRestriction);
    Task OverwriteMaterialAsync(ICadMaterial material, Material data);
    Task<AssetOperationResult[]> ExecuteAssetOperationsAsync(IProgress<int> progress, params ICadAssetOperation[] operations);
    Task<IBimElement[]> GetAllBimElementsAsync();
}

public enum ExportTarget
{
    None,
    Render,
    Eltador,
    EnvisionLiveLink,
}

public enum LiveUpdatesRestriction
{
    SessionEndContent,
    TriggeredByTimer,
    Unlimited,
}

public enum CaptureState
{
    NotCapturing,
    Capturing,
}

}

namespace Eltador.Cad
{
    /// <summary>Progress of an export: percent done and what is being exported.</summary>
    public record ProgressInfo(int Percent, string Message);

    public interface IExportProgress : IDisposable
    {
        void ReportProgress(ProgressInfo progress);
    }
}
