/*
 * Displays a collaboration issue in tabs and exposes its data context as a typed view model. It
 * also creates four named commands once for the whole type.
 */
namespace Eltador.Views.Collaboration;

using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Collaboration;

public partial class CollaborationIssueView : CollaborationUserControl
{
    [SuppressMessage("Microsoft.CodeQuality", "CA1810:Initialize reference type static fields inline")]
    static CollaborationIssueView()
    {
        UpdateCameraPositionCommand = new("UpdateCameraPosition");
        SetIssuePositionCommand = new("SetIssuePosition");
        ArchiveIssueCommand = new("Archive");
        RestoreIssueCommand = new("Restore");
    }

    /// <summary>
    /// Throws InvalidCastException if DataContext holds an object of any other type.
    /// </summary>
    public CollaborationIssueViewModel ViewModel => (CollaborationIssueViewModel)DataContext!;

    public CollaborationIssueView()
    {
        InitializeComponent();

        // Each new data context, such as a different issue, reopens the first tab instead of
        // keeping the one selected before.
        DataContextChanged += (_, _) => TabControl.SelectedIndex = 0;
    }
}
