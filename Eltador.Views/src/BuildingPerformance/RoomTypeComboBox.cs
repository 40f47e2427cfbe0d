/*
 * A searchable combo box of room types that lists a "recommended" group for the selected building
 * type above a group of all room types. Its items come from one CompositeCollection: a recommended
 * header, the recommended items, an "all" header, then every room type. Changes to RoomTypeFilter
 * hide non-matching items and the recommended group. Changes to SelectedBuildingType rebuild the
 * recommended items. Closing the popup resets the filter, which restores the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using Eltador.BuildingPerformance;
using Eltador.Collections;
using Eltador.Localization;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

[PseudoClasses(HasValuePseudoClassName)]
public partial class RoomTypeComboBox : ComboBox
{
    public static readonly StyledProperty<ControlTheme> SelectedItemThemeProperty = AvaloniaProperty.Register<RoomTypeComboBox, ControlTheme>(nameof(SelectedItemTheme));
    public static readonly StyledProperty<string> RoomTypeFilterProperty =
        AvaloniaProperty.Register<RoomTypeComboBox, string>(nameof(RoomTypeFilter));

    public static readonly StyledProperty<BuildingType?> SelectedBuildingTypeProperty =
        AvaloniaProperty.Register<RoomTypeComboBox, BuildingType?>(nameof(SelectedBuildingType));

    private const string HasValuePseudoClassName = ":hasvalue";

    private const string SearchBoxName = "PART_SearchBox";
    private const string PopupName = "PART_Popup";
    private const string ClearButtonName = "ClearButton";
    private const string GroupClassName = "Group";

    /// <summary>
    /// Every RoomType value, read once and shared by all instances.
    /// </summary>
    private static readonly RoomType[] RoomTypes = Enum.GetValues<RoomType>();

    private readonly CollectionContainer _recommendedRoomTypeCollectionContainer;

    public ControlTheme SelectedItemTheme
    {
        get => GetValue(SelectedItemThemeProperty);
        set => SetValue(SelectedItemThemeProperty, value);
    }

    public string RoomTypeFilter
    {
        get => GetValue(RoomTypeFilterProperty);
        set => SetValue(RoomTypeFilterProperty, value);
    }

    public BuildingType? SelectedBuildingType
    {
        get => GetValue(SelectedBuildingTypeProperty);
        set => SetValue(SelectedBuildingTypeProperty, value);
    }

    public IReadOnlyList<RoomTypeComboboxItem> RoomTypeCollection { get; }
    public BatchUpdateObservableCollection<RoomTypeComboboxItem> RecommendedCollection { get; }

    public RoomTypeComboBox()
    {
        RecommendedCollection = [];
        // The container wraps the same RecommendedCollection instance, so later Clear and Add
        // calls on it change what the combo box shows without replacing ItemsSource.
        _recommendedRoomTypeCollectionContainer = new()
        {
            Collection = RecommendedCollection,
        };

        // Built once, with one item per room type sorted by display text. Filtering later toggles
        // each item's IsVisible rather than rebuilding the list.
        RoomTypeCollection = RoomTypes
            .Order(RoomTypeComparer.Instance)
            .Select(r => new RoomTypeComboboxItem
            {
                RoomType = r,
            })
            .ToList();

        // The header must exist before UpdateRecommended runs, because that method sets the
        // header's IsVisible.
        _recommendedGroup = CreateGroup(global::Eltador.Localization.BuildingPerformance.ThermalComfort_RoomTypeCombobox_RecommendedText);
        UpdateRecommended();

        // Recommended items are separate item instances, so a room type can appear both under the
        // recommended header and in the full list.
        ItemsSource = new CompositeCollection
        {
            _recommendedGroup,
            _recommendedRoomTypeCollectionContainer,
            CreateGroup(global::Eltador.Localization.BuildingPerformance.ThermalComfort_AllRoomTypesGroup),
            new CollectionContainer
            {
                Collection = RoomTypeCollection,
            },
        };
    }

    /// <summary>
    /// Headers are ComboBoxItems with the Group class added, so styles can target them separately
    /// from room type entries.
    /// </summary>
    private ComboBoxItem CreateGroup(string name)
    {
        var item = new RoomGroupComboBoxItem
        {
            Content = name,
        };
        item.Classes.Add(GroupClassName);
        return item;
    }

    /// <summary>
    /// Each template part is optional, and a handler is attached only to the parts the template
    /// actually contains.
    /// </summary>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        _searchBox = e.NameScope.Find<SearchBox>(SearchBoxName);
        if (_searchBox is not null)
        {
            _searchBox.Loaded += OnSearchBoxLoaded;
        }

        _popup = e.NameScope.Find<Popup>(PopupName);
        if (_popup is not null)
        {
            _popup.Closed += OnPopupClosed;
        }

        _clearButton = e.NameScope.Find<Button>(ClearButtonName);
        if (_clearButton is not null)
        {
            _clearButton.Click += Clear_Click;
        }
    }

    private void OnPopupClosed(object? sender, EventArgs e)
    {
        // Setting the filter to null triggers OnPropertyChanged. That path makes every room type
        // visible again and refills the recommended group.
        RoomTypeFilter = null;
    }

    private void OnSearchBoxLoaded(object? sender, EventArgs e)
    {
        if (sender is SearchBox searchBox)
        {
            searchBox.Focus();
        }
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == SelectedValueProperty)
        {
            // The :hasvalue pseudo-class tracks whether any value is selected. A null value also
            // forces SelectedIndex to -1, so no index stays selected.
            PseudoClasses.Set(HasValuePseudoClassName, SelectedValue != null);
            if (SelectedValue is null)
            {
                SelectedIndex = -1;
            }
        }
        else if (change.Property == RoomTypeFilterProperty)
        {
            ApplyFilterToRoomTypeCollection((string?)change.NewValue);
        }
        else if (change.Property == SelectedBuildingTypeProperty)
        {
            UpdateRecommended();
        }
    }

    /// <summary>
    /// Reads the RoomTypeFilter property, not a parameter. When called from a filter change, the
    /// property already holds the new text.
    /// </summary>
    private void UpdateRecommended()
    {
        // The Clear and the refill run inside one BatchUpdate scope, which is disposed at the end
        // of the block.
        using (RecommendedCollection.BatchUpdate())
        {
            RecommendedCollection.Clear();
            // The recommended items are filled only while the filter is blank. With any filter
            // text the group stays empty and its header is hidden.
            if (string.IsNullOrWhiteSpace(RoomTypeFilter))
            {
                foreach (var r in GetRecommendedRooms(SelectedBuildingType).Order(RoomTypeComparer.Instance))
                {
                    RecommendedCollection.Add(new RoomTypeComboboxItem
                    {
                        RoomType = r,
                    });
                }
                _recommendedGroup.IsVisible = true;
            }
            else
            {
                _recommendedGroup.IsVisible = false;
            }
        }
    }

    private void ApplyFilterToRoomTypeCollection(string? filter)
    {
        UpdateRecommended();
        // A blank or null filter shows every item. Otherwise the match is case-insensitive on the
        // display text, so the filter "OFF" keeps any room type whose text contains "off".
        RoomTypeCollection.ForEach(item => item.IsVisible = string.IsNullOrWhiteSpace(filter) || global::Eltador.ViewModels.BuildingPerformance.RoomTypeToStringConverter.Convert(item.RoomType).Contains(filter, StringComparison.OrdinalIgnoreCase));
    }

    private void Clear_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Clears the selection, then closes the popup if the template provided one.
        Clear();
        _popup?.Close();
    }

    private sealed class RoomTypeComparer : IComparer<RoomType>
    {
        public static RoomTypeComparer Instance { get; } = new RoomTypeComparer();

        public int Compare(RoomType x, RoomType y)
        {
            // Orders room types by display text, comparing with the invariant culture and ignoring
            // case, rather than by enum value.
            return string.Compare(global::Eltador.ViewModels.BuildingPerformance.RoomTypeToStringConverter.Convert(x), global::Eltador.ViewModels.BuildingPerformance.RoomTypeToStringConverter.Convert(y), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
