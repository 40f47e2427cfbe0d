using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.RendererAssetLibrary;

namespace Eltador.Views.RendererAssetLibrary;

public partial class AssetSelectionHeaderPanel : UserControl
{
    public static readonly RoutedCommand DeselectAllCommand = new RoutedCommand("DeselectAll", null);
    public static readonly RoutedCommand DeleteAllCommand = new RoutedCommand("DeleteAll", null);
    public static readonly RoutedCommand ResetAllToDefaultCommand = new RoutedCommand("ResetAllToDefault", null);

    /// <summary>
    /// DataContext is inherited from AssetSelectionPanel, so this cast relies on the panel being
    /// hosted there; any other DataContext throws on first command query.
    /// </summary>
    private AssetSelectionViewModel ViewModel => (AssetSelectionViewModel)DataContext;

    public AssetSelectionHeaderPanel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Disabled on an empty selection, so DeleteAll never runs with zero assets.
    /// </summary>
    private void DeleteAll_CanExecute(object sender, CanExecuteRoutedEventArgs e) 
        => e.CanExecute = ViewModel.SelectedAssetsCount > 0;

    private void DeleteAll_Executed(object sender, ExecutedRoutedEventArgs e) 
        => ViewModel.DeleteAll();

    private void DeselectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e) 
        => e.CanExecute = ViewModel.SelectedAssetsCount > 0;

    private void DeselectAll_Executed(object sender, ExecutedRoutedEventArgs e) 
        => ViewModel.DeselectAll();

    /// <summary>
    /// Only editable groups with customized assets count, so the command stays disabled when every
    /// customized group is read-only.
    /// </summary>
    private void ResetAllToDefault_CanExecute(object sender, CanExecuteRoutedEventArgs e) 
        => e.CanExecute = ViewModel.SelectedAssetGroups.Any(g => g.IsEditable && g.AnyAssetsCustomized);

    private void ResetAllToDefault_Executed(object sender, ExecutedRoutedEventArgs e) 
        => ViewModel.ResetAllToDefault();

    private void MeatballMenu_Open(object sender, RoutedEventArgs e)
    {
        var control = (Control)sender;
        // Opens the control's own context menu on click; a control without one does nothing.
        if (control.ContextMenu is { } contextMenu)
        {
            // Anchors the menu to the clicked control so it appears beside it rather than at the
            // pointer.
            contextMenu.PlacementTarget = control;
            contextMenu.Open();
        }
    }

    // To keep the CommandBindings on our Grid, but prevent context menu's from also rendering, we need to set the 
    // Handled property to true for any context requests. This bypasses the default behavior of trying to open a 
    //  context menu for each of the grid's parent controls (which we do not want)
    // ReSharper disable once UnusedMember.Local
    private void IgnoreContextRequested(object sender, ContextRequestedEventArgs e) 
        => e.Handled = true;
}
