using Eltador.AvaloniaTheme;

namespace Eltador.Views.Collaboration;

public partial class CollaborationIssueView
{
    /// <summary>Takes the renderer's camera as the issue's camera and a new screenshot from it.</summary>
    public static RoutedCommand UpdateCameraPositionCommand { get; }

    /// <summary>Lets the user pick the issue's point in the renderer.</summary>
    public static RoutedCommand SetIssuePositionCommand { get; }

    public static RoutedCommand ArchiveIssueCommand { get; }

    public static RoutedCommand RestoreIssueCommand { get; }
}
