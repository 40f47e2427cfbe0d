/*
 * Loads the open documents' views once, when the popup is built. It then narrows each document's
 * list to the views whose names contain the search text. A picked view goes to the view management
 * panel, which shows it and exports its geometry when the flag is set. Change events from the
 * export manager refresh the interaction flag, so views can't be picked while an export runs.
 */
using Eltador.Cad.Views;

namespace Eltador.ViewModels.ViewManagement.Cad;

/// <summary>
/// The host's view list popup: the open documents' views, filtered by the search text; picking one
/// shows it in the renderer, with its geometry when asked.
/// </summary>
public class ViewListViewModel : ObservableObject
{
    private readonly ViewManagementPanelViewModel _viewManagement;
    private readonly IViewExportManager _viewExportManager;
    private IReadOnlyList<DocumentViewsGroup> _documentViewsGroups = [];
    private string _searchText = string.Empty;
    private bool _exportGeometry;

    public ViewListViewModel(ViewItemViewModelAggregator aggregator, ViewManagementPanelViewModel viewManagement, IViewExportManager viewExportManager)
    {
        _viewManagement = viewManagement;
        _viewExportManager = viewExportManager;
        PropertyChangedWeakEventManager.AddHandler(_viewExportManager, OnExportStateChanged, this);
        // The load is started here and not awaited; LoadTask lets callers wait for it.
        LoadTask = LoadAsync(aggregator);
    }

    public Task LoadTask { get; }

    public IReadOnlyList<DocumentViewsGroup> DocumentViewsGroups
    {
        get => _documentViewsGroups;
        private set => SetProperty(ref _documentViewsGroups, value);
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            // A null text is stored as empty, and the filter runs again only when the stored text
            // actually changes.
            if (SetProperty(ref _searchText, value ?? string.Empty))
            {
                ApplyFilter();
            }
        }
    }

    public bool ExportGeometry
    {
        get => _exportGeometry;
        set => SetProperty(ref _exportGeometry, value);
    }

    /// <summary>No view can be picked while one is being exported.</summary>
    public bool IsInteractionEnabled => !_viewExportManager.IsExportInProgress;

    public Task SelectViewAsync(ICadView view) => _viewManagement.ShowViewAsync(view, ExportGeometry);

    private async Task LoadAsync(ViewItemViewModelAggregator aggregator)
    {
        // No earlier groups are passed, so every document gets a new group. The filter is applied
        // after the load, so text typed while loading still counts.
        DocumentViewsGroups = await aggregator.LoadAsync([]);
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        foreach (var group in DocumentViewsGroups)
        {
            // An empty or whitespace search lets every view through; otherwise the trimmed text
            // must appear in the name, case ignored.
            group.Views.Filter(v => ViewItemViewModelAggregator.ViewPassesQueryFilter(v.Name, SearchText));
        }
    }

    /// <summary>
    /// Any property change on the export manager re-announces IsInteractionEnabled, which reads the
    /// export flag.
    /// </summary>
    private void OnExportStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) =>
        RaisePropertyChanged(nameof(IsInteractionEnabled));
}
