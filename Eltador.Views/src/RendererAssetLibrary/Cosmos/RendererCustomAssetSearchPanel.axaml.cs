/*
 * Code-behind for a search panel whose filter button opens its context menu on a normal click. The
 * select-category command writes the chosen category into the view model's filter state. When the
 * menu opens, each item's active class is set or cleared against that state, so the highlight
 * follows what the command last stored.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using AssetLibraryViewModel = Eltador.ViewModels.Assets.Cosmos.CustomAssetLibraryViewModel;

namespace Eltador.Views.RendererAssetLibrary.Cosmos;

public partial class RendererCustomAssetSearchPanel : UserControl
{
	public RendererCustomAssetSearchPanel()
	{
		InitializeComponent();
	}

	private void OnFilterButtonClick(object? sender, RoutedEventArgs eventArgs)
	{
		if (sender is Button button)
			button.ContextMenu?.Open(button);
	}

	private void OnFilterButtonContextRequested(object? sender, ContextRequestedEventArgs eventArgs)
	{
		// Marking the request handled stops it from going further up the tree; the menu is opened
		// by the click handler instead.
		eventArgs.Handled = true;
	}

	private void OnExecuteSelectCategory(object? sender, ExecutedRoutedEventArgs eventArgs)
	{
		if (DataContext is AssetLibraryViewModel viewModel)
		{
			// Any category pick switches back to the default view. A parameter that is not a
			// QueryGroupSnapshot, such as null, clears the filter.
			viewModel.ViewMode = AssetSnapshotView.Default;

			if (eventArgs.Parameter is QueryGroupSnapshot queryGroup)
				viewModel.FilterState.SelectedCategory = queryGroup.Id;
			else
				viewModel.FilterState.SelectedCategory = null;
		}
	}

	private void OnFilterMenuOpened(object? sender, RoutedEventArgs eventArgs)
	{
		if (sender is not ContextMenu contextMenu)
			return;
		if (DataContext is not AssetLibraryViewModel viewModel)
			return;

		foreach (MenuItem categoryMenuItem in contextMenu.GetVisualDescendants().OfType<MenuItem>())
		{
			QueryGroupSnapshot? queryGroup = categoryMenuItem.DataContext as QueryGroupSnapshot;

			// An item without a QueryGroupSnapshot context gives a null id here, so it is marked
			// active exactly when no category is selected.
			if (viewModel.FilterState.SelectedCategory == queryGroup?.Id)
				categoryMenuItem.Classes.Add(ActiveFilterItemClass);
			else
				categoryMenuItem.Classes.Remove(ActiveFilterItemClass);
		}
	}

	public static readonly RoutedCommand SelectCategoryCommand = new RoutedCommand("SelectCategory");
}
