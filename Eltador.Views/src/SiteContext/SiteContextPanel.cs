/*
 * Shows site-context data (streets, buildings, landmarks, terrain and the native site) in tree
 * views and passes the user's selection, highlight and visibility actions to the
 * SiteContextPanelViewModel. Attached properties set on TreeViewItems make the static class
 * handlers attach per-item handlers once an item is loaded; those handlers find the owning panel
 * through the visual tree. Loaded items of SiteContextDataTree are kept in a map from view to
 * container, which BringItemIntoView uses when the selection changes. The edit, save, discard and
 * hide operations each create a new _progressInfo and show it in the renderer overlay, and
 * DiscardChanges_CanExecute reads the latest one. PromptForUnsavedChangesAsync ties these together
 * when the panel must be left with unsaved work.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Progress;
using Eltador.RendererApi;
using Eltador.SiteContext;
using Eltador.Views.RendererInput;
using Eltador.Views.SiteContext;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eltador.MacInterop;
using Eltador.SceneModel;
using Eltador.ViewModels;
using Eltador.ViewModels.SiteContext;
using ProgressInfo = Eltador.Progress.ProgressInfo;

namespace Eltador.Views.SiteContext;

public partial class SiteContextPanel : UserControl, IKeyInput, IPromptSave
{
	/// <summary>
	/// HideSiteContextElements is also executed directly by TryHandleInput for the Delete and
	/// NumPadDecimal keys.
	/// </summary>
	public static readonly RoutedCommand DiscardChangesCommand = new("DiscardChanges", null);
	public static readonly RoutedCommand HideOverlappingDataCommand = new("HideOverlappingData", null);
	public static readonly RoutedCommand ResetVisibilityCommand = new("ResetVisibility", null);
	public static readonly RoutedCommand EnterEditModeCommand = new("EnterEditMode", null);
	public static readonly RoutedCommand HideSiteContextElements = new("HideSiteContextElements", null);
	/// <summary>
	/// These markers are compared by reference against TreeViewItem.Tag and
	/// ClickableToggleIcon.Tag, so only their identity matters, not their content.
	/// </summary>
	public static readonly object GroupedTreeViewItemTag = new object();
	public static readonly object TreeViewItemTag = new object();
	public static readonly object NativeSiteItemTag = new object();
	public static readonly object VisibilityToggleTag = new object();
	/// <summary>
	/// Nullable and two-way by default, so a binding on an item can both read and write the hidden
	/// state.
	/// </summary>
	public static readonly AttachedProperty<bool?> IsElementHiddenProperty = AvaloniaProperty.RegisterAttached<TreeViewItem, bool?>("IsElementHidden", typeof(SiteContextPanel), defaultBindingMode: BindingMode.TwoWay);
	public static readonly AttachedProperty<bool> AnyAncestorHiddenProperty = AvaloniaProperty.RegisterAttached<TreeViewItem, bool>("AnyAncestorHidden", typeof(SiteContextPanel));
	/// <summary>
	/// Registered in the static constructor so that the field is assigned before its Changed class
	/// handler is attached.
	/// </summary>
	public static readonly AttachedProperty<bool> TreeViewItemEventsEnabledProperty;
	/// <summary>
	/// Class handlers are registered once for every TreeViewItem in the application; the handlers
	/// themselves ignore items that are not inside a SiteContextPanel.
	/// </summary>
	static SiteContextPanel()
	{
		TreeViewItemEventsEnabledProperty = AvaloniaProperty.RegisterAttached<TreeViewItem, bool>("TreeViewItemEventsEnabled", typeof(SiteContextPanel));
		TreeViewItemEventsEnabledProperty.Changed.AddClassHandler<TreeViewItem, bool>(OnTreeViewItemEventsEnabled);
		EltadorApp.IsMouseOverHeaderProperty.Changed.AddClassHandler<TreeViewItem, bool>(OnMouseOverHeader);
	}

	/// <summary>
	/// Searches only the top-level items of the currently selected tab. It checks direct children
	/// first, then the first root whose ItemsSource is a list of building groups, where it checks
	/// each group's members. It returns null when the view is in neither place, for example while
	/// StreetNotFoundText is selected.
	/// </summary>
	private TreeViewItem? RootFor(IMetadataView view)
	{
		// The view might be in the first level of the tree view
		var root = RootTreeViewItems.FirstOrDefault(g => g.Items.Contains(view));
		if (root != null)
			return root;

		// Or in the second level of the tree view, because it is grouped by building.
		// In this case we need to get the root node first and then get navigate to the correct root element.
		var groupedRoot = RootTreeViewItems
			.FirstOrDefault(g => g.ItemsSource is IReadOnlyList<IGrouping<IMetadataView, MetadataView<BuildingItem>>>);

		// The Cast is valid because the root was picked for having a grouping list as its
		// ItemsSource.
		return groupedRoot != null && groupedRoot.Items
			.Cast<IGrouping<IMetadataView, MetadataView<BuildingItem>>>()
			.Any(i => i.Contains(view))
			? groupedRoot
			: null;
	}

	/// <summary>
	/// Assumes the selected tab is a TreeView whose items are all TreeViewItems. No items are
	/// returned while StreetNotFoundText (a TextBlock) is the selected tab.
	/// </summary>
	private IEnumerable<TreeViewItem> RootTreeViewItems =>
		(TreeViewTabs.SelectedItem as TreeView)?.Items.Cast<TreeViewItem>() ?? Enumerable.Empty<TreeViewItem>();

	/// <summary>
	/// Hovering a single item highlights its own view, hovering a grouped header highlights every
	/// building in the group, and hovering the native-site item highlights the native site.
	/// </summary>
	private static void OnMouseOverHeader(TreeViewItem item, AvaloniaPropertyChangedEventArgs<bool> args)
	{
		var view = item.FindAncestorOfType<SiteContextPanel>();
		if (view == null)
			return;

		var newValue = args.GetNewValue<bool>();

		if (item.Tag == TreeViewItemTag)
		{
			var metadataView = TryGetMetadataInfo<IMetadataView>(item);
			if (metadataView != null)
				// Highlights the item's graphical representation. Inheritance tracking is handled separately.
				metadataView.IsHighlighted = newValue;
		}
		else if (item.Tag == GroupedTreeViewItemTag)
		{
			// The item is passed as the key, so ClearInheritedHighlights removes exactly the set
			// that was registered for this header.
			if (newValue)
				view.ViewModel.RegisterInheritedHighlights(item, item.Items.Cast<IMetadataView>());
			else
				view.ViewModel.ClearInheritedHighlights(item);
		}
		else if (item.Tag == NativeSiteItemTag)
			view.ViewModel.IsNativeSiteHighlighted = newValue;
	}

	/// <summary>
	/// Only a change to true does anything; a change to false returns at once.
	/// </summary>
	private static void OnTreeViewItemEventsEnabled(TreeViewItem item, AvaloniaPropertyChangedEventArgs<bool> args)
	{
		if (!args.GetNewValue<bool>())
			return;

		// Handlers are attached on Loaded, not when the property changes, because
		// FindAncestorOfType needs the item to be in the visual tree. Loaded can fire more than
		// once per item, so each handler is removed before it is added again.
		item.Loaded += (_, _) =>
		{
			var view = item.FindAncestorOfType<SiteContextPanel>();
			if (view == null)
				return;

			// Single items and grouped headers are entered into _metadataTreeViewItems, and the
			// Unloaded handler removes them again.
			if (item.Tag == TreeViewItemTag || item.Tag == GroupedTreeViewItemTag)
			{
				// Need to load the metadata from view model first
				view.LoadTreeViewItemsMetadata(item);
				item.RemoveHandler(UnloadedEvent, view.MetadataTreeViewItem_Unloaded);
				item.AddHandler(UnloadedEvent, view.MetadataTreeViewItem_Unloaded);
			}

			// Only single items select on a pointer press; grouped headers do not get this
			// handler.
			if (item.Tag == TreeViewItemTag)
			{
				item.RemoveHandler(PointerPressedEvent, view.TreeViewItem_OnMouseLeftButtonDown);
				item.AddHandler(PointerPressedEvent, view.TreeViewItem_OnMouseLeftButtonDown);
			}

			// Every item with events enabled listens for visibility toggles bubbling up from its
			// own toggle icon.
			item.RemoveHandler(ToggleButton.IsCheckedChangedEvent, view.OnTreeViewItemVisibilityChanged);
			item.AddHandler(ToggleButton.IsCheckedChangedEvent, view.OnTreeViewItemVisibilityChanged);
		};
	}

	/// <summary>
	/// An emptied query returns to the full tree. A building or street search result expands both
	/// result sections and, when both are empty, shows StreetNotFoundText instead of the results
	/// tree.
	/// </summary>
	private void ViewModelOnSearch(object? sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(ViewModel.SearchQuery))
		{
			if (string.IsNullOrEmpty(ViewModel.SearchQuery))
				TreeViewTabs.SelectedItem = SiteContextDataTree;
		}
		else if (e.PropertyName == nameof(ViewModel.BuildingSearch) ||
		         e.PropertyName == nameof(ViewModel.StreetSearch))
		{
			BuildingsSearch.IsExpanded = true;
			StreetsSearch.IsExpanded = true;

			var noResults = !BuildingsSearch.Items.Any() && !StreetsSearch.Items.Any();
			TreeViewTabs.SelectedItem =
				noResults ? StreetNotFoundText : SearchResultsDataTree;
		}
	}

	/// <summary>
	/// Accessor pairs for the attached properties, so they can be read and set on any TreeViewItem.
	/// </summary>
	public static bool? GetIsElementHidden(TreeViewItem obj)
	{
		return obj.GetValue(IsElementHiddenProperty);
	}

	public static void SetIsElementHidden(TreeViewItem obj, bool? value)
	{
		obj.SetValue(IsElementHiddenProperty, value);
	}

	public static bool GetAnyAncestorHidden(TreeViewItem obj)
	{
		return obj.GetValue(AnyAncestorHiddenProperty);
	}

	public static void SetAnyAncestorHidden(TreeViewItem obj, bool value)
	{
		obj.SetValue(AnyAncestorHiddenProperty, value);
	}

	public static bool GetTreeViewItemEventsEnabled(TreeViewItem obj)
	{
		return obj.GetValue(TreeViewItemEventsEnabledProperty);
	}

	public static void SetTreeViewItemEventsEnabled(TreeViewItem obj, bool? value)
	{
		obj.SetValue(TreeViewItemEventsEnabledProperty, value);
	}

	private readonly IRendererProgressOverlay _rendererProgressWindowOverlay;
	private readonly Func<SiteContextImportDialog> _importDialogFactory;
	private readonly Func<RemoveSiteContextPrompt> _removeSiteContextPromptFactory;
	private readonly IShutdownManager _shutdownManager;

	/// <summary>
	/// Views that could not be brought into view because no container for them was loaded yet, and
	/// ancestors of such a view that had no container to expand.
	/// </summary>
	private readonly List<IMetadataView> _bringIntoViewTargets;
	private readonly HashSet<IMetadataView> _bringIntoViewParents;
	/// <summary>
	/// Maps each loaded view of SiteContextDataTree, or a group's Key view, to its container;
	/// filled on Loaded and emptied on Unloaded.
	/// </summary>
	private readonly Dictionary<IMetadataView, TreeViewItem> _metadataTreeViewItems;

	/// <summary>
	/// Replaced by every long operation of this panel, so it always refers to the latest one.
	/// </summary>
	private IProgressInfo _progressInfo;

	public bool SavePromptRequired => ViewModel.IsEditModeEnabled || ViewModel.HasUnsavedVisibilityChanges;

	/// <summary>
	/// Result of the prompt that is currently running, true when it ended in Cancel or failed; it
	/// starts as a completed false so the first prompt does not wait.
	/// </summary>
	private Task<bool> _savePromptCancelledTask = Task.FromResult(false);

	/// <summary>
	/// All dependencies, including the view model, are resolved from AvaloniaContext.Current; the
	/// view model becomes the DataContext before InitializeComponent runs.
	/// </summary>
	public SiteContextPanel()
	{
		_bringIntoViewTargets = new();
		_bringIntoViewParents = new();
		_metadataTreeViewItems = new();

		AvaloniaContext.Current.Resolve(out _rendererProgressWindowOverlay);
		AvaloniaContext.Current.Resolve(out _importDialogFactory);
		AvaloniaContext.Current.Resolve(out _removeSiteContextPromptFactory);
		AvaloniaContext.Current.Resolve(out _progressInfo);

		AvaloniaContext.Current.Resolve(out _shutdownManager);

		AvaloniaContext.Current.Resolve(out SiteContextPanelViewModel viewModel);
		AvaloniaContext.Current.Resolve(out ISiteContextController siteContextController);
		AvaloniaContext.Current.Resolve(out _keyInputHandler);
		AvaloniaContext.Current.Resolve(out _logger);
		DataContext = ViewModel = viewModel;

		// The last argument tells WeakEventHandler.Build how to detach each handler from
		// _keyInputHandler.
		_keyInputHandler.KeyDown += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyDownAsync, this, h => _keyInputHandler.KeyDown -= h);
		_keyInputHandler.KeyUp += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyUpAsync, this, h => _keyInputHandler.KeyUp -= h);

		InitializeComponent();

		// Without native-site support the main tree's Tag is cleared and the NativeGeometry
		// element is dropped.
		if (!AvaloniaContext.Current.Resolve<ICadEnvironment>().IsNativeSiteSupported())
		{
			SiteContextDataTree.Tag = null;
			NativeGeometry = null;
		}

		CollectionChangedWeakEventManager.AddHandler(ViewModel.Selection, ViewModel_OnSelectionChanged, this);
		// Only changes of HasPendingTransformationChanges reach the handler, and only the three
		// search properties reach ViewModelOnSearch.
		PropertyChangedWeakEventManager.AddHandler(siteContextController, SiteContextController_OnPropertyChanged, this, nameof(ISiteContextController.HasPendingTransformationChanges));
		PropertyChangedWeakEventManager.AddHandler(ViewModel, ViewModelOnSearch, this, nameof(SiteContextPanelViewModel.SearchQuery), nameof(SiteContextPanelViewModel.BuildingSearch), nameof(SiteContextPanelViewModel.StreetSearch));
		// A panel made again over a search the view model kept shows that search's results.
		if (!string.IsNullOrEmpty(ViewModel.SearchQuery))
			ViewModelOnSearch(ViewModel, new PropertyChangedEventArgs(nameof(SiteContextPanelViewModel.BuildingSearch)));
	}

	/// <summary>
	/// Makes command buttons query CanExecute again, so Save and the other commands follow the
	/// pending-changes state.
	/// </summary>
	private void SiteContextController_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		RoutedCommand.InvalidateRequerySuggested();
	}

	/// <summary>
	/// Releasing either Control key in edit mode switches group translation back to horizontal.
	/// </summary>
	private void KeyInputHandler_OnKeyUpAsync(object? sender, KeyInputEventArgs e)
	{
		if (ViewModel.IsEditModeEnabled && e.Key is PhysicalKey.ControlLeft or PhysicalKey.ControlRight)
			ChangeTranslationDirection(false);
	}

	/// <summary>
	/// Holding either Control key in edit mode switches group translation to vertical.
	/// </summary>
	private void KeyInputHandler_OnKeyDownAsync(object? sender, KeyInputEventArgs e)
	{
		if (ViewModel.IsEditModeEnabled && e.Key is PhysicalKey.ControlLeft or PhysicalKey.ControlRight)
			ChangeTranslationDirection(true);
	}

	private void ChangeTranslationDirection(bool isVertical)
	{
		ViewModel.TranslationDirection = isVertical
			? GroupTranslationDirection.Vertical
			: GroupTranslationDirection.Horizontal;
	}

	/// <summary>
	/// A checked toggle means the element is being hidden. The event is marked handled before the
	/// pointer check, so ancestor items do not react to the same bubbling toggle. Only a toggle
	/// under the pointer that carries VisibilityToggleTag changes visibility, so state changes made
	/// without the user clicking are ignored.
	/// </summary>
	private void OnTreeViewItemVisibilityChanged(object? sender, RoutedEventArgs e)
	{
		if (sender is not TreeViewItem treeViewItem ||
		    e.Source is not ClickableToggleIcon { IsChecked: { } isHidden })
			return;

		e.Handled = true;

		if (!IsVisibilityToggleEvent(e))
			return;

		if (isHidden)
			ChangeVisibility(treeViewItem, false);
		else
		{
			ChangeVisibility(treeViewItem, true);

			// A view that becomes visible while the pointer is still over its item is highlighted
			// again, as it would be on hover.
			if (sender is Control { IsPointerOver: true } control && control.DataContext is IMetadataView item)
				item.IsHighlighted = true;
		}
	}

	/// <summary>
	/// In the main tree, an added selection is brought into view only when the pointer is outside
	/// the panel, at Background priority so that containers can load first. Only the first new item
	/// is used. While search results are shown, the targets list only tracks the selection. Move
	/// and Replace actions throw.
	/// </summary>
	private void ViewModel_OnSelectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		if (TreeViewTabs.SelectedItem != SearchResultsDataTree)
		{
			if (e.Action == NotifyCollectionChangedAction.Add && !IsPointerOver)
				Dispatcher.UIThread.Post(() => BringItemIntoView((IMetadataView)e.NewItems?[0]!),
					DispatcherPriority.Background);

			return;
		}

		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				_bringIntoViewTargets.Add((IMetadataView)e.NewItems?[0]!);
				break;
			case NotifyCollectionChangedAction.Remove:
				_bringIntoViewTargets.Remove((IMetadataView)e.OldItems?[0]!);
				break;
			case NotifyCollectionChangedAction.Reset:
				_bringIntoViewTargets.Clear();
				break;
			default:
				throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Clears pending work, expands the item's root, then walks up the parents and expands each one
	/// that has a loaded container. Ancestors without a container are added to
	/// _bringIntoViewParents, and an item without a container is added to _bringIntoViewTargets.
	/// For example, a building whose group header is not loaded yet leaves that header in the
	/// parents set and the building in the targets list.
	/// </summary>
	private void BringItemIntoView(IMetadataView item)
	{
		_bringIntoViewTargets.Clear();
		_bringIntoViewParents.Clear();

		var root = RootFor(item);
		if (root != null)
			root.IsExpanded = true;

		for (var parent = item.Parent; parent != null; parent = parent.Parent)
			if (_metadataTreeViewItems.TryGetValue(parent, out var parentTvi))
				parentTvi.IsExpanded = true;
			else
				_bringIntoViewParents.Add(parent);

		if (_metadataTreeViewItems.TryGetValue(item, out var tvi))
			tvi.BringIntoView();
		else
			_bringIntoViewTargets.Add(item);
	}

	private async void New_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		var window = EltadorWindow.GetWindow(this);
		await _importDialogFactory().ShowDialog(window);
	}

	/// <summary>
	/// The site context is removed only when the prompt returns Yes; any other answer does nothing.
	/// </summary>
	private async void RemoveSiteContext_OnClick(object? sender, RoutedEventArgs e)
	{
		var window = EltadorWindow.GetWindow(this);

		var dialogResult = await _removeSiteContextPromptFactory().ShowDialog<DialogResult>(window);

		if (dialogResult == DialogResult.Yes)
		{
			await ViewModel.RemoveSiteContextAsync();
		}
	}

	/// <summary>
	/// The button's own context menu is opened, anchored to the button; a button without one does
	/// nothing.
	/// </summary>
	private void SettingsButton_OnClick(object? sender, RoutedEventArgs e)
	{
		var button = (Button)sender!;
		var menu = button.ContextMenu;
		if (menu == null)
			return;

		menu.PlacementTarget = button;
		menu.Open();
	}

	/// <summary>
	/// OnPointerPressed runs the control's own press handling first, and a press that it handled is
	/// not used for selection. Only left-button presses select. The event is then marked handled so
	/// that ancestor tree items do not handle the same press.
	/// </summary>
	private void TreeViewItem_OnMouseLeftButtonDown(object? sender, PointerPressedEventArgs e)
	{
		OnPointerPressed(e);
		if (e.Handled)
			return;

		var point = e.GetCurrentPoint(null);
		if (point.Properties.PointerUpdateKind != PointerUpdateKind.LeftButtonPressed)
			return;

		if (sender is not TreeViewItem treeViewItem)
			return;

		e.Handled = true;

		var metadataView = TryGetMetadataInfo<IMetadataView>(treeViewItem);
		var modifier = e.KeyModifiers;

		if (metadataView == null)
			return;

		// Each kind passes its own category list and the last selected view in it as the range
		// anchor. Terrain has neither, so Shift on terrain behaves like a plain click, and any
		// other kind throws.
		var item = metadataView.Item;
		switch (item)
		{
			case StreetItem:
				UpdateSelection(metadataView,
					ViewModel.Streets.ToList(),
					ViewModel.Streets.LastOrDefault(b => b.IsSelected),
					modifier);
				break;
			case BuildingItem:
				UpdateSelection(metadataView,
					ViewModel.Buildings.ToList(),
					ViewModel.Buildings.LastOrDefault(b => b.IsSelected),
					modifier);
				break;
			case LandmarkItem:
				UpdateSelection(metadataView,
					ViewModel.Landmarks.ToList(),
					ViewModel.Landmarks.LastOrDefault(b => b.IsSelected),
					modifier);
				break;
			case TerrainItem:
				UpdateSelection(metadataView, null, null, modifier);
				break;
			default:
				throw new NotImplementedException();
		}
	}

	/// <summary>
	/// KeyModifiers must match exactly, so Control+Shift falls through to a plain click.
	/// </summary>
	private void UpdateSelection(IMetadataView metadataView, IList? collection, IMetadataView? lastSelected, KeyModifiers keyModifier)
	{
		switch (keyModifier)
		{
			case KeyModifiers.Control:
				metadataView.IsSelected = !metadataView.IsSelected;
				break;
			// Shift without a selected anchor in the category also falls through to a plain click.
			case KeyModifiers.Shift when collection != null && lastSelected != null:
			{
				// The range is inclusive and never deselects anything. For example, with the
				// anchor at index 5 and a click at index 2, the indices are swapped and items 2 to
				// 5 are selected.
				var lastSelectedIndex = collection.IndexOf(lastSelected);
				var metadataViewIndex = collection.IndexOf(metadataView);
				if (lastSelectedIndex > metadataViewIndex)
				{
					var tmp = lastSelectedIndex; // Let's make sure lastSelectedIndex is the smaller index
					lastSelectedIndex = metadataViewIndex;
					metadataViewIndex = tmp;
				}

				for (var i = lastSelectedIndex; i <= metadataViewIndex; i++)
					((IMetadataView)collection[i]!).IsSelected = true;
				break;
			}
			default:
				// A plain click clears every other selected view and the native-site selection,
				// then selects the clicked view.
				foreach (var metadata in ViewModel.Selection.Where(v => v != metadataView).ToArray())
					metadata.IsSelected = false;
				ViewModel.IsNativeSiteSelected = false;
				metadataView.IsSelected = true;
				break;
		}
	}

	/// <summary>
	/// Registers the item only when its TreeView has the same name as SiteContextDataTree, so
	/// containers in the search results never enter the map. A grouped header is keyed by its
	/// group's Key view.
	/// </summary>
	private void LoadTreeViewItemsMetadata(TreeViewItem tvi)
	{
		if (tvi.Tag == TreeViewItemTag)
		{
			var metadataView = TryGetMetadataInfo<IMetadataView>(tvi);
			var treeView = tvi.FindAncestorOfType<TreeView>();
			if (metadataView == null || treeView == null ||
				string.IsNullOrWhiteSpace(treeView.Name) ||
				!treeView.Name.Equals(SiteContextDataTree.Name))
				return;

			TryAddMetadataTreeViewItems(metadataView, tvi);
		}
		else if (tvi.Tag == GroupedTreeViewItemTag)
		{
			var metadataView = TryGetMetadataInfo<IGrouping<IMetadataView, MetadataView<BuildingItem>>>(tvi);
			var treeView = tvi.FindAncestorOfType<TreeView>();
			if (metadataView == null || treeView == null ||
				string.IsNullOrWhiteSpace(treeView.Name) ||
				!treeView.Name.Equals(SiteContextDataTree.Name))
				return;

			TryAddMetadataTreeViewItems(metadataView.Key, tvi);
		}
	}

	private void MetadataTreeViewItem_Unloaded(object? sender, RoutedEventArgs e)
	{
		// Single items and grouped containers are removed here. A grouped container is keyed by
		// its group's Key view.
		if (sender is not TreeViewItem tvi || (tvi.Tag != TreeViewItemTag && tvi.Tag != GroupedTreeViewItemTag))
			return;

		var treeView = tvi.FindAncestorOfType<TreeView>();
		if (treeView == null ||
			string.IsNullOrWhiteSpace(treeView.Name) ||
			!treeView.Name.Equals(SiteContextDataTree.Name))
			return;

		var metadataView = tvi.Tag == GroupedTreeViewItemTag
			? TryGetMetadataInfo<IGrouping<IMetadataView, MetadataView<BuildingItem>>>(tvi)?.Key
			: TryGetMetadataInfo<IMetadataView>(tvi);
		if (metadataView == null)
			return;

		_metadataTreeViewItems.Remove(metadataView);
	}

	/// <summary>
	/// Returns null when the item's DataContext is not a T.
	/// </summary>
	private static T? TryGetMetadataInfo<T>(TreeViewItem tvi) where T : class => tvi.DataContext as T;

	private void ChangeVisibility(TreeViewItem sender, bool visible)
	{
		var items = GetClickedItemsFromDataContext(sender);
		if (visible)
			ViewModel.Show(items);
		else
			ViewModel.Hide(items);
	}

	/// <summary>
	/// Selection decides the scope. A selected view acts for the whole selection, an unselected one
	/// acts for itself only, and a DataContext that is neither a view nor a building group gives an
	/// empty array. For example, toggling one of three selected buildings hides all three.
	/// </summary>
	private IMetadataView[] GetClickedItemsFromDataContext(TreeViewItem sender)
	{
		var dataContext = sender.GetValue(DataContextProperty);

		var groupedMetadatas = dataContext as IGrouping<IMetadataView, MetadataView<BuildingItem>>;

		var clickedView = (dataContext is IMetadataView ? ((IMetadataView)dataContext) : groupedMetadatas?.Key);

		return clickedView?.IsSelected switch
		{
			true => ViewModel.Selection.ToArray(),
			false => [clickedView],
			null => []
		};
	}

	private void ResetVisibility_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = ViewModel.AnyHiddenItems();
	}

	private void ResetVisibility_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		ViewModel.ResetVisibility();
	}


	/// <summary>
	/// True only for a ClickableToggleIcon under the pointer that carries VisibilityToggleTag,
	/// which tells user clicks apart from other state changes.
	/// </summary>
	private static bool IsVisibilityToggleEvent(RoutedEventArgs e)
	{
		return e.Source is ClickableToggleIcon { IsPointerOver: true } toggle && toggle.Tag == VisibilityToggleTag;
	}

	private void Hide_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = ViewModel.CanHideSelection;
	}

	/// <summary>
	/// Hides the selection and starts saving visibility without a Cancel button; the returned task
	/// is not awaited.
	/// </summary>
	private void ExternalHide_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		ViewModel.HideSelectedElements();
		SaveVisibilityAsync(false);
	}

	private void EnterEditMode_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = ViewModel.AnySiteContextElementVisualized;
	}

	/// <summary>
	/// The progress overlay gets a cancellation source, and a cancelled entry ends without a
	/// message. Any other failure shows an error box. Whatever the result, finally completes the
	/// progress and re-queries the commands; the source is disposed when the method ends.
	/// </summary>
	private async void EnterEditMode_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		using var data = new CancellationTokenSource();

		_progressInfo = new ProgressInfo();
		_progressInfo.SetCancellationTokenSource(data);
		_progressInfo.SetIndeterminate(Localization.SiteContext.PreparingData_Progressbar_Title);

		_rendererProgressWindowOverlay.ShowProgress(_progressInfo);

		try
		{
			await ViewModel.EnterEditModeAsync(data.Token);
		}
		catch (OperationCanceledException) { }
		catch
		{
			var window = EltadorWindow.GetWindow(this);
			await MessageBox.ShowAsync(window, Localization.SiteContext.EditSiteContext_Error_Title,
				Localization.SiteContext.EditSiteContext_Error_Body,
				builder => builder.WithOkButton());
		}
		finally
		{
			_progressInfo.Complete();

			RoutedCommand.InvalidateRequerySuggested();
		}
	}

	private void Save_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = ViewModel.HasPendingChanges;
	}

	private void Save_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		ConfirmChangesAsync();
	}

	/// <summary>
	/// Note that LeaveAsync takes the message before the title.
	/// </summary>
	private Task ConfirmChangesAsync()
	{
		return LeaveAsync(ViewModel.ApplyChangesAsync, Localization.SiteContext.ConfirmChanges_Error_Body,
			Localization.SiteContext.ConfirmChanges_Error_Title);
	}

	/// <summary>
	/// Discard is enabled only when the latest long operation of this panel has completed.
	/// </summary>
	private void DiscardChanges_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = _progressInfo.Completed;
	}

	private void DiscardChanges_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		DiscardChangesAsync();
	}

	private Task DiscardChangesAsync()
	{
		return LeaveAsync(ViewModel.DiscardChangesAsync, Localization.SiteContext.DiscardChanges_Error_Body,
			Localization.SiteContext.DiscardChanges_Error_Title);
	}

	/// <summary>
	/// Shared by saving and discarding. A failure is shown in an error box and not rethrown, so a
	/// caller can only see it in the view model's state, for example edit mode still being on.
	/// </summary>
	private async Task LeaveAsync(Func<Task> handleChanges, string errorMessage, string errorTitle)
	{
		_progressInfo = new ProgressInfo();
		_progressInfo.SetIndeterminate(Localization.SiteContext.PreparingData_Progressbar_Title);

		_rendererProgressWindowOverlay.ShowProgress(_progressInfo);

		try
		{
			await handleChanges();
		}
		catch (Exception)
		{
			var window = EltadorWindow.GetWindow(this);
			await MessageBox.ShowAsync(window, errorTitle, errorMessage,
				builder => builder.WithOkButton(), MessageBox.ErrorIcon);
		}
		finally
		{
			_progressInfo.Complete();

			RoutedCommand.InvalidateRequerySuggested();
		}
	}

	/// <summary>
	/// Repeats until the save succeeds or the user gives up. The inner finally completes the
	/// progress before any error box opens. Yes means retry, No reverts the visibility and returns
	/// No, and any other answer is returned unchanged. For example, a failed first attempt followed
	/// by Retry and a successful second attempt returns OK.
	/// </summary>
	private async Task<DialogResult> SaveVisibilityAsync(bool cancellable)
	{
		while (true)
		{
			try
			{
				_progressInfo = new ProgressInfo();
				_progressInfo.SetIndeterminate(Localization.SiteContext.BrowsingArea_Settings_UpdateSiteContext_Name);
				_rendererProgressWindowOverlay.ShowProgress(_progressInfo);

				try
				{
					await ViewModel.SaveVisibilityAsync();

					return DialogResult.OK;
				}
				finally
				{
					_progressInfo.SetProgress(100, Localization.Miscellaneous.Generic_Loading_Name);
					_progressInfo.Complete();
				}
			}
			catch (Exception error)
			{
				// With no window to show the error in, the failure is dropped and OK is returned.
				if (EltadorWindow.GetWindow(this) is not { } window)
					return DialogResult.OK;

				var result = await MessageBox.ShowAsync(window,
					Localization.SiteContext.ModusTitle,
					Localization.SiteContext.SaveVisibility_Error_Title + ":\n\n" + error.Message,
					builder =>
					{
						builder.WithYesButton(Localization.Miscellaneous.Generic_Retry_Button)
							.WithDiscardButton(Localization.SiteContext.Placement_Discard_Button);

						if (cancellable)
							builder.WithCancelButton();
					}, MessageBox.ErrorIcon);

				if (result == DialogResult.Yes)
					continue;

				if (result == DialogResult.No)
				{
					ViewModel.RevertVisibility();

					return DialogResult.No;
				}

				return result;
			}
		}
	}

	/// <summary>
	/// True when not everything is hidden and there are buildings or landmarks that are not all
	/// hidden yet. For example, hidden buildings with visible landmarks still allow the command.
	/// </summary>
	private void HideOverlappingData_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
	{
		var buildingsHideableState = ViewModel.Buildings?.Any() == true && !ViewModel.AreBuildingsHidden;
		var landmarksHideableState = ViewModel.Landmarks?.Any() == true && !ViewModel.AreLandmarksHidden;
		e.CanExecute = !ViewModel.IsEverythingHidden && (buildingsHideableState || landmarksHideableState);
	}

	private async void HideOverlappingData_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		_progressInfo = new ProgressInfo();
		_progressInfo.SetIndeterminate(Localization.SiteContext.HideOverlappingData_Progress_Title);
		_rendererProgressWindowOverlay.ShowProgress(_progressInfo);

		try
		{
			await ViewModel.HideOverlappingDataAsync();
		}
		catch
		{
			var window = EltadorWindow.GetWindow(this);
			await MessageBox.ShowAsync(window, Localization.SiteContext.HideOverlappingData_Error_Title,
				Localization.SiteContext.HideOverlappingData_Error_Body,
				builder => builder.WithOkButton());
		}
		finally
		{
			_progressInfo.Complete();

			RoutedCommand.InvalidateRequerySuggested();
		}
	}

	/// <summary>
	/// The native site is highlighted again only when the user reveals it by clicking its toggle.
	/// </summary>
	private void NativeSite_OnRevealed(object? sender, RoutedEventArgs e)
	{
		if (!IsVisibilityToggleEvent(e))
			return;

		ViewModel.IsNativeSiteHighlighted = true;
	}

	/// <summary>
	/// Same press filtering as for tree items. Control toggles the native-site selection; a plain
	/// click deselects every metadata view and selects the native site.
	/// </summary>
	private void NativeSite_OnMouseLeftButtonDown(object? sender, PointerPressedEventArgs e)
	{
		OnPointerPressed(e);
		if (e.Handled)
			return;

		var point = e.GetCurrentPoint(null);
		if (point.Properties.PointerUpdateKind != PointerUpdateKind.LeftButtonPressed)
			return;

		var modifier = e.KeyModifiers;

		if (modifier == KeyModifiers.Control)
			ViewModel.IsNativeSiteSelected = !ViewModel.IsNativeSiteSelected;
		else
		{
			foreach (var metadata in ViewModel.Selection.ToArray())
				metadata.IsSelected = false;

			ViewModel.IsNativeSiteSelected = true;
		}
	}

	/// <summary>
	/// The keep-alive scope lasts for the whole prompt. Unsaved visibility is saved first, and a
	/// Cancel there stops everything. Outside edit mode that is all that is needed.
	/// </summary>
	public async Task<DialogResult> PromptForUnsavedChangesAsync(bool cancellable)
	{
		using var keepAliveScope = _shutdownManager.BeginKeepAliveScope(nameof(SiteContextPanel) + "." + nameof(PromptForUnsavedChangesAsync));

		if (ViewModel.HasUnsavedVisibilityChanges &&
			await SaveVisibilityAsync(true) == DialogResult.Cancel)
			return DialogResult.Cancel;

		if (!ViewModel.IsEditModeEnabled)
			return DialogResult.OK;

		// Prevent multiple prompts because ShouldShutdown might be called multiple times.
		await _savePromptCancelledTask;

		// The prompt that was awaited may already have left edit mode, in which case there is
		// nothing more to ask.
		if (!ViewModel.IsEditModeEnabled)
			return DialogResult.OK;

		// With no pending changes the edits are discarded without asking and No is returned. The
		// Cancel button is offered only when the caller can cancel. Exceptions are logged and
		// rethrown.
		async Task<DialogResult> PromptTask()
		{
			try
			{
				if (!ViewModel.HasPendingChanges)
				{
					await DiscardAsync();
					return DialogResult.No;
				}

				var choice = await MessageBox.ShowAsync(EltadorWindow.GetWindow(this)!,
					Localization.SiteContext.UnsavedChanges_Prompt_Title,
					Localization.SiteContext.UnsavedChanges_Prompt_Body,
					builder => builder.WithSaveButton().WithDiscardButton().WithCancelButton(null, bb => bb.OnCondition(cancellable)));

				if (choice == DialogResult.Yes)
				{
					await ConfirmChangesAsync();

					// A failed save keeps edit mode on and has shown its error; a cancellable prompt
					// then reports Cancel, so the caller does not go on with the edits unsaved.
					if (cancellable && ViewModel.IsEditModeEnabled)
						return DialogResult.Cancel;
				}
				else if (choice == DialogResult.No)
					await DiscardAsync();

				return choice;
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				throw;
			}
		}

		// A cancellable caller goes through DiscardChangesAsync, which shows progress and turns
		// errors into a message. Otherwise the view model is called directly, so its exceptions
		// propagate.
		async Task DiscardAsync()
		{
			if (cancellable)
				await DiscardChangesAsync();
			else
				await ViewModel.DiscardChangesAsync();
		}

		// The prompt is started before _savePromptCancelledTask is replaced, so callers that
		// arrive later wait for this prompt. AwaitCancellation counts a failed prompt as
		// cancelled.
		var promptTask = PromptTask();
		_savePromptCancelledTask = AwaitCancellation();

		async Task<bool> AwaitCancellation()
		{
			try
			{
				return await promptTask == DialogResult.Cancel;
			}
			catch
			{
				return true;
			}
		}

		var result = await promptTask;
		// Reset once the prompt is done, so the next prompt does not wait on this one.
		_savePromptCancelledTask = Task.FromResult(false);

		return result;
	}

	/// <summary>
	/// The id follows the toggle state: a checked toggle gives "Visible", and an unchecked or
	/// indeterminate one gives "Hidden".
	/// </summary>
	private void IsHiddenToggle_OnGenerateId(object? sender, GenerateIdEventArgs e)
	{
		var toggle = (ToggleButton)sender!;
		e.Id = toggle.IsChecked == true ? "Visible" : "Hidden";
	}

	private readonly KeyInputHandler _keyInputHandler;
	private readonly ILogger _logger;

	/// <summary>
	/// In edit mode R and T choose the rotate or translate tool unless a translation is running,
	/// and the key counts as handled either way. Delete and NumPadDecimal hide elements through the
	/// routed command with this panel as target. Other keys are not handled.
	/// </summary>
	public bool TryHandleInput(PhysicalKey key)
	{
		switch (key)
		{
			case PhysicalKey.R or PhysicalKey.T when ViewModel.IsEditModeEnabled:
				if (!ViewModel.IsTranslating)
					ViewModel.ActiveTool = key switch
					{
						PhysicalKey.T => SiteContextInteractionTool.Translate,
						PhysicalKey.R => SiteContextInteractionTool.Rotate,
						_ => throw new NotImplementedException()
					};
				return true;
			case PhysicalKey.Delete or PhysicalKey.NumPadDecimal:
				HideSiteContextElements.Execute(null, this);
				return true;
			default:
				return false;
		}
	}
}
