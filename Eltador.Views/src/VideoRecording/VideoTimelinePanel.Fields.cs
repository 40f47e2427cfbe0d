using Eltador.AvaloniaTheme;
using Eltador.ViewModels.VideoRecording;

namespace Eltador.Views.VideoRecording;

public partial class VideoTimelinePanel
{
    /// <summary>Opens the export window for the active path.</summary>
    public static readonly RoutedCommand ExportVideoCommand;

    private readonly VideoEditorViewModel _viewModel;
    private readonly VideoExporter _videoExporter;
    private readonly Func<VideoExportWindow> _videoExportWindowFactory;
}
