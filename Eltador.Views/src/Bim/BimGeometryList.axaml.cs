using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Bim;

namespace Eltador.Views.Bim {
	public partial class BimGeometryList : UserControl {
		/// <summary>
		/// Throws on cast if DataContext is a different type; null passes through.
		/// </summary>
		public BimGeometryListViewModel ViewModel => (BimGeometryListViewModel) DataContext;

		// Registered once, as a class handler, so it fires for every TreeViewItem in the app;
		// OnMouseOverHeader filters out items not inside this list.
		static BimGeometryList() {
			EltadorApp.IsMouseOverHeaderProperty.Changed.AddClassHandler<TreeViewItem, bool>(OnMouseOverHeader);
		}

		public BimGeometryList() {
			InitializeComponent();
			
			BimElementsTreeView.ContainerPrepared += TreeViewItemContainerPrepared;
		}
		
		private void TreeViewItemContainerPrepared(object sender, ContainerPreparedEventArgs e) {
			// Tunnel routing runs this before the TreeView's own press handling changes selection,
			// so the previously selected element is still visible here.
			e.Container.AddHandler(PointerPressedEvent, TreeViewItem_PreviewPointerDown, RoutingStrategies.Tunnel);
			e.Container.BindClass("IsHovered", new Binding("IsHovered", BindingMode.OneWay), e.Container);
			
			if(e.Container is TreeViewItem item) {
				// Nested items raise ContainerPrepared on their parent item, not the tree view, so
				// each item subscribes to its own children to reach every level.
				item.ContainerPrepared += TreeViewItemContainerPrepared;
			}
		}
		
		private static void OnMouseOverHeader(TreeViewItem item, AvaloniaPropertyChangedEventArgs<bool> args) {
			BimGeometryList list = item.FindAncestorOfType<BimGeometryList>();
			if(list?.ViewModel is not { } viewModel) return;
			
			if(item.DataContext is not HierarchicalBimItemViewModel bimItem) return;

			// When the item is hovered, add the item as hovered
			if(args.GetNewValue<bool>()) {
				viewModel.HoveredBimElement = bimItem;
				return;
			}
			
			// When the item is no longer hovered, remove it from hovered only if it is for
			// this item. This prevents this from getting removed when moving from an item
			// to another item since there's not much ordering guarantee of pointer exited
			// and pointer entered events
			if(viewModel.HoveredBimElement == bimItem) {
				viewModel.HoveredBimElement = null;
			}
		}
		
		private void TreeViewItem_PreviewPointerDown(object? sender, PointerPressedEventArgs e) {
			if(ViewModel is null || sender is not Control control) return;
			
			// in order to enable de-selection, the selected tree view item is deselected on pointer down
			// This causes the selection model to trigger a de-selection
			// The DC is then reset to null, but since the item has already been deselected, this does
			// not trigger a selection, meaning we need to manually invoke the selection logic
			object dataContext = control.DataContext;
			// The cast throws if the row's DataContext is not a HierarchicalBimItemViewModel.
			if(ViewModel.SelectedBimElement == (HierarchicalBimItemViewModel)dataContext) {
				ViewModel.RaiseElementSelected();
			}
		}
		
		private void BimElementsTreeView_SelectionChanged(object? sender, SelectionChangedEventArgs e) {
			if(ViewModel is null) return;
			
			// An empty AddedItems means the selection was cleared, so the view model selection is
			// cleared too.
			if(e.AddedItems.Count == 0) {
				ViewModel.SelectedBimElement = null;
				return;
			}
			
			// Although AddedItems is a list, it never has more than one element since the tree view
			// uses single selection
			ViewModel.SelectedBimElement = e.AddedItems[0] as HierarchicalBimItemViewModel;
		}
	}
}
