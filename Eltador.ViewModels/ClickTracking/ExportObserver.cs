namespace Eltador.ViewModels.ClickTracking;

/// <summary>Hands finished exports on to whoever tracks them (the usage tracking listens to ExportCompleted).</summary>
public static partial class ExportObserver
{
    public static event EventHandler<VideoExportUserAction>? ExportCompleted;

    public static void OnExportComplete(VideoExportUserAction action) => ExportCompleted?.Invoke(null, action);
}
