using System.Collections.ObjectModel;
using System.ComponentModel;
using Eltador.Cad;
using Eltador.Cad.Views;
using Eltador.Collections;
using Eltador.EltadorSettings;
using Eltador.Renderer;
using Eltador.ViewModels.LightManagement;
using Eltador.ViewModels.Renderer;

namespace Eltador.ViewModels.ViewManagement;

/// <summary>
/// The view management (F mode): the open documents' views and the favourites, the view shown in the
/// renderer (its camera, sun, linked presets and, when asked, its geometry), and the view being
/// created or edited. The lists load again when the host adds, removes or changes a view.
/// </summary>
public class ViewManagementPanelViewModel : ObservableObject
{
    private readonly ICadViews _views;
    private readonly IEltadorViewDataManager _viewDataManager;
    private readonly ViewItemViewModelAggregator _aggregator;
    private readonly IRendererActiveDocumentObserver _activeDocument;
    private readonly IEltadorCameraProjectionState _projectionState;
    private readonly IRendererViewCamera _rendererCamera;
    private readonly VisualSettingsManager _visualSettingsManager;
    private readonly ILightManagement _lightManagement;
    private readonly IApplicationState _applicationState;
    private readonly ViewExportManager _viewExportManager;
    private readonly EltadorScene _scene;
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;
    private readonly ObservableCollection<ViewItemViewModel> _favorites = new();
    private IReadOnlyList<DocumentViewsGroup> _projects = [];
    private ViewItemViewModel? _activeView;
    private ViewItemEditViewModel? _editingView;
    private bool _exportGeometry;
    private bool _canCreateViewWithCurrentSettings;

    public ViewManagementPanelViewModel(
        ICadViews views,
        IEltadorViewDataManager viewDataManager,
        ViewItemViewModelAggregator aggregator,
        IRendererActiveDocumentObserver activeDocument,
        IEltadorCameraProjectionState projectionState,
        IRendererViewCamera rendererCamera,
        VisualSettingsManager visualSettingsManager,
        ILightManagement lightManagement,
        IApplicationState applicationState,
        ViewExportManager viewExportManager,
        EltadorScene scene)
    {
        _views = views;
        _viewDataManager = viewDataManager;
        _aggregator = aggregator;
        _activeDocument = activeDocument;
        _projectionState = projectionState;
        _rendererCamera = rendererCamera;
        _visualSettingsManager = visualSettingsManager;
        _lightManagement = lightManagement;
        _applicationState = applicationState;
        _viewExportManager = viewExportManager;
        _scene = scene;
        FavoriteViews = new FilteredObservableCollectionView<ViewItemViewModel>(_favorites);

        _views.ViewAdded += WeakEventHandler.Build<ViewAddedEventArgs>(OnViewsChanged, this, h => _views.ViewAdded -= h);
        _views.ViewRemoved += WeakEventHandler.Build<ViewRemovedEventArgs>(OnViewsChanged, this, h => _views.ViewRemoved -= h);
        _views.ViewChanged += WeakEventHandler.Build<ViewChangedEventArgs>(OnViewsChanged, this, h => _views.ViewChanged -= h);
        _applicationState.GuiModeChanged += WeakEventHandler.Build<GuiModeChangedEventArgs>(OnGuiModeChanged, this, h => _applicationState.GuiModeChanged -= h);
        PropertyChangedWeakEventManager.AddHandler(_activeDocument, OnActiveDocumentChanged, this);
        PropertyChangedWeakEventManager.AddHandler(_projectionState, (_, _) => _ = UpdateCanCreateViewWithCurrentSettingsAsync(), this);
        PropertyChangedWeakEventManager.AddHandler(_viewExportManager, (_, _) => RaisePropertyChanged(nameof(ViewInteractionsAreEnabled)), this);

        LoadTask = ReloadAsync();
        _ = UpdateCanCreateViewWithCurrentSettingsAsync();
    }

    /// <summary>The running (or last) load of the views.</summary>
    public Task LoadTask { get; private set; }

    public IReadOnlyList<DocumentViewsGroup> Projects
    {
        get => _projects;
        private set => SetProperty(ref _projects, value);
    }

    public FilteredObservableCollectionView<ViewItemViewModel> FavoriteViews { get; }

    /// <summary>The view last shown in the renderer.</summary>
    public ViewItemViewModel? ActiveView
    {
        get => _activeView;
        private set => SetProperty(ref _activeView, value);
    }

    public ViewItemEditViewModel? EditingView
    {
        get => _editingView;
        private set => SetProperty(ref _editingView, value);
    }

    /// <summary>Showing a view also exports its geometry (with its section planes) to the renderer.</summary>
    public bool ExportGeometry
    {
        get => _exportGeometry;
        set => SetProperty(ref _exportGeometry, value);
    }

    public string ActiveDocumentName => _activeDocument.Source?.Name ?? string.Empty;

    /// <summary>New views go into the renderer's document, which must be open and accessible.</summary>
    public bool CanCreateViewInActiveDocument => _activeDocument.IsSourceAccessible == true;

    /// <summary>The host takes a view with the renderer's current projection.</summary>
    public bool CanCreateViewWithCurrentSettings
    {
        get => _canCreateViewWithCurrentSettings;
        private set => SetProperty(ref _canCreateViewWithCurrentSettings, value);
    }

    public bool ViewInteractionsAreEnabled => !_viewExportManager.IsExportInProgress;

    /// <summary>The edited view's document is open, so its views and their data can be written.</summary>
    public bool CanAccessViewStorage => EditingView is { Document.IsClosed: false };

    public void SelectView(ViewItemViewModel view) => ActiveView = view;

    public Task ExportSelectedViewAsync() => ActiveView is { } view ? ShowViewAsync(view.View, ExportGeometry) : Task.CompletedTask;

    /// <summary>
    /// Puts the view into the renderer: its camera and sun, its linked visual and light presets, and
    /// with <paramref name="exportGeometry"/> the document's geometry as the view shows it.
    /// </summary>
    public async Task ShowViewAsync(ICadView view, bool exportGeometry)
    {
        var data = _viewDataManager.GetViewData(view);
        _rendererCamera.SetCamera(await view.GetCameraAsync());
        _rendererCamera.SetSunPosition(await view.GetSunPositionAsync());
        if (data.VisualPreset is { } visualPreset)
        {
            _visualSettingsManager.LoadPresetSettings(visualPreset.Identifier);
        }
        if (data.LightPreset is { } lightPresetName && _lightManagement.Presets.FirstOrDefault(p => p.Name == lightPresetName) is { } lightPreset)
        {
            _lightManagement.ApplyPreset(lightPreset);
        }
        if (exportGeometry && !_viewExportManager.IsExportInProgress)
        {
            _viewExportManager.IsExportInProgress = true;
            try
            {
                using var progress = new ExportProgress();
                _scene.FlatWorldHandle = await view.ExportWorldAsync(progress);
            }
            finally
            {
                _viewExportManager.IsExportInProgress = false;
            }
        }
    }

    /// <summary>A new view of the renderer's document, from the renderer's camera and sun, with the next free name.</summary>
    public async Task StartEditingNewViewAsync()
    {
        var document = _activeDocument.Source ?? throw new InvalidOperationException("The renderer shows no document.");
        var names = (await _views.GetAllViewsAsync(document)).Select(v => v.Name).ToHashSet();
        var number = names.Count + 1;
        while (names.Contains(string.Format(Localization.ViewManagement.NewView_Name, number)))
        {
            number++;
        }
        var name = string.Format(Localization.ViewManagement.NewView_Name, number);
        EditingView = CreateEditViewModel(null, document, name, _rendererCamera.Camera, _rendererCamera.SunPosition, new(name));
        EditingView.QueueUpdateErrorStates();
    }

    /// <summary>Edits the view, which the renderer shows first.</summary>
    public async Task StartEditingAsync(ViewItemViewModel view)
    {
        SelectView(view);
        var camera = await view.View.GetCameraAsync();
        var sun = await view.View.GetSunPositionAsync();
        _rendererCamera.SetCamera(camera);
        _rendererCamera.SetSunPosition(sun);
        EditingView = CreateEditViewModel(view, view.View.Document, view.Name, camera, sun, _viewDataManager.GetViewData(view.View));
    }

    public void StopEditing()
    {
        EditingView = null;
        RaisePropertyChanged(nameof(CanAccessViewStorage));
    }

    /// <summary>
    /// Writes the edits to the host's view and the renderer's data of it; returns the properties the
    /// host could not apply. A renamed view's data moves to the new name.
    /// </summary>
    public async Task<IEnumerable<ViewProperty>> SaveViewAsync(ViewItemEditViewModel edit)
    {
        var view = (edit.View ?? throw new InvalidOperationException("A new view is created, not saved.")).View;
        var renamed = edit.Name != view.Name;
        var properties = new ViewProperties
        {
            Name = renamed ? edit.Name : null,
            Camera = edit.CameraChanged ? edit.BuildCamera() : null,
            SunPosition = edit.SunChanged ? edit.BuildSunPosition() : null,
        };
        var failed = new List<ViewProperty>();
        if (renamed)
        {
            await _viewDataManager.SetViewDataAsync(view, new(view.Name));
        }
        if (properties.Name is not null || properties.Camera is not null || properties.SunPosition is not null)
        {
            failed.AddRange((await view.SetAsync(properties))
                .Where(r => r.Result != ViewPropertySetResult.Success)
                .Select(r => r.Property.ToViewProperty()));
        }
        await _viewDataManager.SetViewDataAsync(view, edit.ToViewData());
        if (failed.Count == 0)
        {
            edit.AcceptChanges();
        }
        await ReloadAsync();
        return failed.Distinct().ToList();
    }

    /// <summary>Makes the new view in its document and keeps the renderer's data of it.</summary>
    public async Task CreateViewAsync(ViewItemEditViewModel edit)
    {
        await _views.CreateViewAsync(new ViewportSnapshot { Document = edit.Document, Camera = edit.BuildCamera(), SunPosition = edit.BuildSunPosition() }, edit.Name);
        if ((await _views.GetAllViewsAsync(edit.Document)).FirstOrDefault(v => v.Name == edit.Name) is { } created)
        {
            await _viewDataManager.SetViewDataAsync(created, edit.ToViewData());
        }
        edit.AcceptChanges();
        await ReloadAsync();
        if (Projects.SelectMany(p => p.AllViews).FirstOrDefault(v => ReferenceEquals(v.View.Document, edit.Document) && v.Name == edit.Name) is { } item)
        {
            SelectView(item);
        }
    }

    /// <summary>Leaves for the light management, where light presets are made and edited.</summary>
    public Task<bool> OpenLightManagementAsync() => _applicationState.TryEnterGuiModeAsync(GuiMode.LightManagement);

    private ViewItemEditViewModel CreateEditViewModel(ViewItemViewModel? view, global::Eltador.Cad.Documents.ICadDocument document, string name, Camera camera, SunPosition? sun, EltadorViews.EltadorViewData data)
    {
        var edit = new ViewItemEditViewModel(view, document, name, camera, sun, data, _views, _rendererCamera, _visualSettingsManager.GetPresets(), _lightManagement.Presets);
        RaisePropertyChanged(nameof(CanAccessViewStorage));
        return edit;
    }

    private async Task ReloadAsync()
    {
        var projects = await _aggregator.LoadAsync(Projects);
        Projects = projects;
        var all = projects.SelectMany(p => p.AllViews).ToList();
        _favorites.Clear();
        foreach (var favorite in all.Where(v => v.IsFavorite))
        {
            _favorites.Add(favorite);
        }
        // The view shown keeps its place in the new lists (found by document and name).
        if (ActiveView is { } active)
        {
            ActiveView = all.FirstOrDefault(v => ReferenceEquals(v.View.Document, active.View.Document) && v.Name == active.Name);
        }
    }

    private void OnViewsChanged(object? sender, EventArgs e)
    {
        if (_viewDataManager.IsEditingOperationInProgress)
        {
            return;
        }
        _context.PostOrRun(() => LoadTask = ReloadAsync());
    }

    /// <summary>An edit does not outlive the mode: leaving it (after the panel's save question) drops the edit.</summary>
    private void OnGuiModeChanged(object? sender, GuiModeChangedEventArgs e)
    {
        if (e.NewMode != GuiMode.ViewManager && EditingView is not null)
        {
            _context.PostOrRun(StopEditing);
        }
    }

    private void OnActiveDocumentChanged(object? sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(ActiveDocumentName));
        RaisePropertyChanged(nameof(CanCreateViewInActiveDocument));
        _ = UpdateCanCreateViewWithCurrentSettingsAsync();
    }

    private async Task UpdateCanCreateViewWithCurrentSettingsAsync()
    {
        var projection = _projectionState.IsInOrthographicMode ? ProjectionState.Orthogonal : ProjectionState.Perspective;
        try
        {
            CanCreateViewWithCurrentSettings = _activeDocument.Source is { IsClosed: false } document && await _views.CanCreateViewAsync(document, projection);
        }
        catch (Exception)
        {
            CanCreateViewWithCurrentSettings = false;
        }
    }

    /// <summary>The geometry export's progress, which the renderer's progress overlay does not show for a view change.</summary>
    private sealed class ExportProgress : IExportProgress
    {
        public void ReportProgress(global::Eltador.Cad.ProgressInfo progress)
        {
        }

        public void Dispose()
        {
        }
    }
}
