/*
 * Builds a tree of building elements grouped by category each time SetElements is called. The full
 * tree is kept in _allGroups, and Elements shows a filtered copy of it whenever the search text
 * changes. Selection and hover are tracked as properties. A changed selection raises
 * ElementSelected with the item only when it is an element; a group or nothing gives null. Hover
 * moves the IsHovered flag from the old entry to the new one. Until SetElements runs, Elements is
 * empty and the search box is hidden.
 */
using Eltador.Cad.Bim;

namespace Eltador.ViewModels.Bim;

/// <summary>
/// The searchable tree of the document's building elements, grouped by category. The selected and the
/// hovered element are told to the panel (and from there to the viewport).
/// </summary>
public class BimGeometryListViewModel : ObservableObject
{
    /// <summary>
    /// The unfiltered tree that ApplySearch always starts from. Elements is either this same array
    /// or a filtered copy of it.
    /// </summary>
    private IReadOnlyList<BimElementGroupViewModel> _allGroups = [];
    private IReadOnlyList<BimElementGroupViewModel> _elements = [];
    private string? _searchText;
    private string? _infoText;
    private HierarchicalBimItemViewModel? _selectedBimElement;
    private HierarchicalBimItemViewModel? _hoveredBimElement;

    /// <summary>Raised when an element is selected, also again when the selected one is clicked.</summary>
    public event EventHandler<BimElementItemViewModel?>? ElementSelected;

    public IReadOnlyList<BimElementGroupViewModel> Elements
    {
        get => _elements;
        private set => SetProperty(ref _elements, value);
    }

    /// <summary>
    /// Search is offered only once SetElements has produced at least one group. SetElements raises
    /// this change itself because the property has no setter.
    /// </summary>
    public bool IsSearchVisible => _allGroups.Count > 0;

    public string? InfoText
    {
        get => _infoText;
        set => SetProperty(ref _infoText, value);
    }

    public string? SearchText
    {
        get => _searchText;
        set
        {
            // Filtering reruns only when the text really changed, since SetProperty returns false
            // for an equal value.
            if (SetProperty(ref _searchText, value))
            {
                ApplySearch();
            }
        }
    }

    public HierarchicalBimItemViewModel? SelectedBimElement
    {
        get => _selectedBimElement;
        set
        {
            // Setting the same element again raises nothing here. RaiseElementSelected is public
            // so the same element can be announced again without a change.
            if (SetProperty(ref _selectedBimElement, value))
            {
                RaiseElementSelected();
            }
        }
    }

    public HierarchicalBimItemViewModel? HoveredBimElement
    {
        get => _hoveredBimElement;
        set
        {
            // The previous entry loses its hover flag before the field moves on to the new value.
            if (_hoveredBimElement != null)
            {
                _hoveredBimElement.IsHovered = false;
            }
            if (SetProperty(ref _hoveredBimElement, value) && value != null)
            {
                value.IsHovered = true;
            }
        }
    }

    public void SetElements(IEnumerable<IBimElement> elements)
    {
        // Groups elements by category, sorted by name ignoring case in the current culture; for
        // example, categories "walls" and "Doors" come out as Doors, then walls. Each group gets
        // new item view models, so selection and expansion flags from the old tree don't carry
        // over.
        _allGroups = elements
            .GroupBy(e => e.Category)
            .OrderBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase)
            .Select(g => new BimElementGroupViewModel(g.Key, g.Select(e => new BimElementItemViewModel(e)).ToArray()))
            .ToArray();
        RaisePropertyChanged(nameof(IsSearchVisible));
        ApplySearch();
    }

    /// <summary>
    /// A selected group, or no selection, is passed as null; the panel treats null as closing the
    /// detail page.
    /// </summary>
    public void RaiseElementSelected() => ElementSelected?.Invoke(this, SelectedBimElement as BimElementItemViewModel);

    private void ApplySearch()
    {
        // Empty or whitespace text shows the full tree, using the same instances, so their
        // expanded state is kept.
        if (string.IsNullOrWhiteSpace(SearchText))
        {
            Elements = _allGroups;
            return;
        }
        var text = SearchText.Trim();
        // A group whose name matches is kept whole. Otherwise a new, expanded group holds only the
        // matching children, and groups left empty drop out. For example, "door" keeps category
        // "Doors" complete, but from "Walls" keeps only an element named "Wall door 1".
        Elements = _allGroups
            .Select(g => g.Name.Contains(text, StringComparison.CurrentCultureIgnoreCase)
                ? g
                : new BimElementGroupViewModel(g.Name, g.Children.Where(c => c.Name.Contains(text, StringComparison.CurrentCultureIgnoreCase)).ToArray()) { IsExpanded = true })
            .Where(g => g.Children.Count > 0)
            .ToArray();
    }
}
