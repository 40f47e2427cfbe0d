/*
 * Drives a custom asset library's view from a category tree: each selection sets the view model's
 * view mode and category filter, depending on whether the item is a plain tree entry or a category
 * snapshot.
 */
using Avalonia.Controls;

using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.Views.Assets;

#pragma warning disable IDE0065
#pragma warning disable IDE0130

namespace Eltador.Views.Assets.Cosmos;

public partial class CustomAssetCategoryPanel : UserControl
{
    public CustomAssetCategoryPanel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Does nothing unless the sender is a TreeView and the data context is a
    /// CustomAssetLibraryViewModel; any other selected item type is ignored.
    /// </summary>
    private void OnAssetCategorySelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
    {
        if (sender is not TreeView treeView)
            return;

        if (DataContext is not CustomAssetLibraryViewModel viewModel)
            return;

        switch (treeView.SelectedItem)
        {
            // Plain tree entries get their view from CategoryElement for that item. The category
            // filter is cleared so an earlier category Id does not narrow that view.
            case TreeViewItem viewItem:
                viewModel.ViewMode = CategoryElement.GetSnapshotView(viewItem);
                viewModel.FilterState.SelectedCategory = null;
                return;

            // Category snapshots always switch to the asset list, filtered to that category's Id.
            case QueryGroupSnapshot category:
                viewModel.ViewMode = AssetSnapshotView.AssetList;
                viewModel.FilterState.SelectedCategory = category.Id;
                return;

            default:
                return;
        }
    }
}
