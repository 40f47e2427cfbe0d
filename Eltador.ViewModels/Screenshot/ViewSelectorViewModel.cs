using Eltador.Cad.Documents;
using Eltador.Cad.Views;
using Eltador.ViewModels.ViewManagement;

namespace Eltador.ViewModels.Screenshot;

/// <summary>
/// The view picker of batch rendering and scene export: every open document with its views. The
/// list loads from the host and loads again when the host adds, removes or changes a view; the
/// picked views are kept by name.
/// </summary>
public class ViewSelectorViewModel : ObservableObject
{
    private readonly ICadDocuments _documents;
    private readonly ICadViews _views;
    private readonly IEltadorViewDataManager _viewDataManager;
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;
    private List<ViewItemRenderingViewModel>? _allViews;
    private IReadOnlyList<DocumentViewsViewModel> _viewsByDocument = [];

    public ViewSelectorViewModel(ICadDocuments documents, ICadViews views, IEltadorViewDataManager viewDataManager)
    {
        _documents = documents;
        _views = views;
        _viewDataManager = viewDataManager;
        _views.ViewAdded += WeakEventHandler.Build<ViewAddedEventArgs>(OnViewsChanged, this, h => _views.ViewAdded -= h);
        _views.ViewRemoved += WeakEventHandler.Build<ViewRemovedEventArgs>(OnViewsChanged, this, h => _views.ViewRemoved -= h);
        _views.ViewChanged += WeakEventHandler.Build<ViewChangedEventArgs>(OnViewsChanged, this, h => _views.ViewChanged -= h);
        ViewUpdateTask = UpdateViewsAsync();
    }

    /// <summary>The running (or last) load of the views.</summary>
    public Task ViewUpdateTask { get; private set; }

    /// <summary>All views of all documents; null until the first load ends.</summary>
    public List<ViewItemRenderingViewModel>? Views
    {
        get => _allViews;
        private set => SetProperty(ref _allViews, value);
    }

    public IReadOnlyList<DocumentViewsViewModel> ViewsByDocument
    {
        get => _viewsByDocument;
        private set => SetProperty(ref _viewsByDocument, value);
    }

    /// <summary>True when every view is picked, false when none, null in between; setting picks or drops all.</summary>
    public bool? AllSelected
    {
        get => Views is not { Count: > 0 } views ? false : views.All(v => v.IsSelected) ? true : views.Any(v => v.IsSelected) ? null : false;
        set
        {
            foreach (var view in Views ?? [])
            {
                view.IsSelected = value == true;
            }
        }
    }

    /// <summary>Tells the bindings that the picked views changed.</summary>
    public void OnChanged() => RaisePropertyChanged(nameof(AllSelected));

    private void OnViewsChanged(object? sender, EventArgs e)
    {
        if (_viewDataManager.IsEditingOperationInProgress)
        {
            return;
        }
        _context.PostOrRun(() => ViewUpdateTask = UpdateViewsAsync());
    }

    private async Task UpdateViewsAsync()
    {
        var picked = (Views ?? []).Where(v => v.IsSelected).Select(v => (v.Document, v.Name)).ToHashSet();
        var byDocument = new List<DocumentViewsViewModel>();
        foreach (var document in _documents.GetAllDocuments().Where(d => !d.IsClosed))
        {
            var items = new List<ViewItemRenderingViewModel>();
            foreach (var view in await _views.GetAllViewsAsync(document))
            {
                var data = _viewDataManager.GetViewData(view);
                var sun = await view.GetSunPositionAsync();
                var camera = await view.GetCameraAsync();
                items.Add(new ViewItemRenderingViewModel(view, data.IsFavorite, data.VisualPreset is not null, sun is ExplicitSunPosition, camera is PerspectiveCamera)
                {
                    IsSelected = picked.Contains((document, view.Name)),
                });
            }
            byDocument.Add(new DocumentViewsViewModel(document, items));
        }
        ViewsByDocument = byDocument;
        Views = byDocument.SelectMany(d => d.Views).ToList();
        OnChanged();
    }
}
