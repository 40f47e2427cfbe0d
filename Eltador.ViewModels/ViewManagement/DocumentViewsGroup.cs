/*
 * Keeps one document's views in a private list and shows them through a filtered view that the
 * lists narrow by search text. SetViews replaces the whole list.
 */
using System.Collections.ObjectModel;
using Eltador.Cad.Documents;
using Eltador.Collections;

namespace Eltador.ViewModels.ViewManagement;

/// <summary>A document's views in the view lists; the lists filter them by the search text.</summary>
public class DocumentViewsGroup : ObservableObject
{
    private readonly ObservableCollection<ViewItemViewModel> _views = new();
    /// <summary>
    /// Groups start expanded; a group the aggregator reuses keeps its current state.
    /// </summary>
    private bool _isExpanded = true;

    public DocumentViewsGroup(ICadDocument document)
    {
        Document = document;
        Views = new FilteredObservableCollectionView<ViewItemViewModel>(_views);
    }

    public ICadDocument Document { get; }

    public string DocumentName => Document.Name ?? string.Empty;

    /// <summary>
    /// Returns DocumentName unchanged.
    /// </summary>
    public string ProjectName => DocumentName;

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value);
    }

    public FilteredObservableCollectionView<ViewItemViewModel> Views { get; }

    public FilteredObservableCollectionView<ViewItemViewModel> Items => Views;

    /// <summary>
    /// Counts every view, including those the filter hides.
    /// </summary>
    public bool IsEmpty => _views.Count == 0;

    public IReadOnlyList<ViewItemViewModel> AllViews => _views;

    public void SetViews(IEnumerable<ViewItemViewModel> views)
    {
        _views.Clear();
        foreach (var view in views)
        {
            _views.Add(view);
        }
        // IsEmpty is computed from the list, so it is announced by hand after each replacement.
        RaisePropertyChanged(nameof(IsEmpty));
    }
}
