using System;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.Materials.Listing;
using Eltador.Views.ValueConverter;

namespace Eltador.Views.Materials.Listing;

public partial class MaterialList : UserControl
{
	/// <summary> ViewModel of this </summary>
	MaterialListViewModel ViewModel => DataContext as MaterialListViewModel;

	/// <summary> Command for exporting to xml </summary>
	public static RoutedCommand ExportMaterialCommand { get; } = new RoutedCommand("ExportMaterial");

	/// <summary> Command for importing from xml </summary>
	public static RoutedCommand ImportMaterialCommand { get; } = new RoutedCommand("ImportMaterial");

	/// <summary> Command for replacing with custom material from file </summary>
	public static RoutedCommand ReplaceMaterialCommand { get; } = new RoutedCommand("ReplaceMaterial");

	/// <summary> Command for importing multiple files at once </summary>
	public static RoutedCommand BatchImportCommand { get; } = new RoutedCommand("BatchImport");

	/// <summary> Command for opening the material library </summary>
	public static RoutedCommand OpenMaterialLibraryCommand { get; } = new RoutedCommand("OpenMaterialLibrary");

	/// <summary> Command for opening the ai material generator </summary>
	public static RoutedCommand OpenAIMaterialGeneratorCommand { get; } = new RoutedCommand("OpenAIMaterialGenerator");


	/// <summary>
	/// Command for replacing with AI Material
	/// </summary>
	public static RoutedCommand ReplaceWithAIMaterialCommand { get; } = new RoutedCommand("ReplaceWithAIMaterial");


	public static readonly StyledProperty<bool> DisplayMaterialsMenuProperty =
		AvaloniaProperty.Register<MaterialList, bool>(nameof(DisplayMaterialsMenu));

	public bool DisplayMaterialsMenu
	{
		get => GetValue(DisplayMaterialsMenuProperty);
		set => SetValue(DisplayMaterialsMenuProperty, value);
	}


	/// <summary>
	/// Shows the generator button and the replace-with-generated menu entry; both bind to this
	/// value.
	/// </summary>
	public static readonly StyledProperty<bool> DisplayCosmosAIGeneratedMaterialsProperty =
		AvaloniaProperty.Register<MaterialList, bool>(nameof(DisplayCosmosAIGeneratedMaterials));

	public bool DisplayCosmosAIGeneratedMaterials
	{
		get => GetValue(DisplayCosmosAIGeneratedMaterialsProperty);
		set => SetValue(DisplayCosmosAIGeneratedMaterialsProperty, value);
	}



	public MaterialList()
	{
		InitializeComponent();
	}

	/// <summary> Sync <see cref="MaterialListViewModel.SelectedMaterialEntry" /> with <see cref="ListBox" />'s selection </summary>
	private void MaterialEntrySelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (ViewModel == null)
			return;

		var added = e.AddedItems.Cast<MaterialEntry>().FirstOrDefault();

		if (added == null)
		{
			var removed = e.RemovedItems.Cast<MaterialEntry>().FirstOrDefault();

			// An empty change (nothing added, nothing removed) is ignored so the view model
			// selection stays as it is.
			if (removed == null)
				return;

			// A removed entry that still exists but is no longer in the shown entries (e.g.
			// filtered out by search) keeps its selection; otherwise the selection is cleared by
			// passing null below.
			if (ViewModel.MaterialEntryExists(removed))
			{
				if (!ViewModel.MaterialEntries.Contains(removed))
					return;
			}
		}

		ViewModel.SelectEntry(added);
	}

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);

		if (change.Property == DataContextProperty)
		{
			// Unsubscribing from the old view model keeps it from driving scrolling in this list
			// after the DataContext changes.
			if (change.OldValue is MaterialListViewModel oldViewModel)
				oldViewModel.MaterialEntrySelected -= ViewModelOnMaterialEntrySelected;

			if (ViewModel != null)
				ViewModel.MaterialEntrySelected += ViewModelOnMaterialEntrySelected;
		}
	}

	private void ViewModelOnMaterialEntrySelected(object sender, MaterialEntry entry)
	{
		// With our current model the selected item might be still not present when the ViewModel raises this event.
		// We'll post the event to allow atleast one UI loop and go from there.
		Dispatcher.UIThread.Post(() =>
		{
			// Layout is forced first so the item container for the new entry exists before
			// scrolling to it.
			UpdateLayout();
			ListBox.ScrollIntoView(entry);
		});
	}

	/// <summary> Opens context menu manually if click is not on a selected item. </summary>
	private void TypeIcon_Click(object sender, PointerPressedEventArgs e)
	{
		// The icon lives inside the ListBoxItem template, so its templated parent is the item
		// whose menu and data are used.
		var item = (ListBoxItem)((StyledElement)sender).TemplatedParent;

		// As the default key-navigation would behave differently depending on whether
		// the ListBox is focused or not (e.g. -in-built- arrow down also opens the context menu if nothing was selected):
		// Force focus (and selection) if the ListBox is not focused
		if (TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement() == null)
		{
			item.Focus();
		}

		// The menu is opened before selecting, so it belongs to the clicked item even when the
		// selection then changes.
		item.ContextMenu?.Open(item);

		var entry = (MaterialEntry)item.DataContext;
		ViewModel?.SelectEntry(entry);

		// Marking the press handled keeps the ListBox from processing the same press again.
		e.Handled = true;
	}

	/// <summary> Open context menu on button click. </summary>
	private void BurgerMenu_Click(object sender, RoutedEventArgs e)
	{
		var button = (Button)sender;
		button.ContextMenu?.Open(button);
	}
}
