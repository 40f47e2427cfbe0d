/*
 * Resolves its view model from the container, makes it the data context, and enables the
 * delete-all command only while at least one asset is selected.
 */
using Avalonia.Controls;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.RendererAssetLibrary;

namespace Eltador.Views.RendererAssetLibrary;

public sealed partial class AssetSelectionPanel : UserControl
{
    public static readonly RoutedCommand DeleteAllCommand = new RoutedCommand("DeleteAll", null);

    private readonly AssetSelectionViewModel _viewModel;

    public AssetSelectionPanel()
    {
        AvaloniaContext.Current.Resolve(out _viewModel);
        // Assigned before InitializeComponent, so the markup loads with the view model already set
        // as its DataContext.
        DataContext = _viewModel;
        InitializeComponent();
    }

    /// <summary>
    /// A count of zero disables the command.
    /// </summary>
    private void DeleteAll_CanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = _viewModel.SelectedAssetsCount > 0;

    private void DeleteAll_Executed(object sender, ExecutedRoutedEventArgs e) => _viewModel.DeleteAll();
}
