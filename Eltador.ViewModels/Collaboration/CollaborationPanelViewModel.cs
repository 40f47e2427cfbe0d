/*
 * Keeps one issue provider for the active document, the issues it loaded and an editing view model
 * for each listed issue. BeginLoadIssues has to run first: it picks or keeps the provider from the
 * document's stored collaboration settings and starts LoadIssuesAsync, whose task is exposed as
 * Issues. Until a provider exists, creating, deleting, exporting and screenshots throw. The loaded
 * list and the view models are shared state that loads, FinalizeOrCancelIssueEditing and
 * DeleteIssueAsync add to and prune; across reloads the view models of the active issue and of
 * issues with id 0 are kept.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.ViewModels.BimTrack;
using Eltador.ViewModels.Collaboration.BimTrack;
using Eltador.ViewModels.Collaboration.Bcf;
using Eltador.ViewModels.Renderer;
using SkiaSharp;

namespace Eltador.ViewModels.Collaboration;

/// <summary>
/// The issues of the active document, the one opened for editing and the one under the pointer;
/// new issues, deletion and the BCF import go through the document's issue provider (its embedded
/// data, or the BIM-Track project its collaboration settings name).
/// </summary>
public class CollaborationPanelViewModel : ObservableObject, IDisposable
{
    private readonly ICadDocuments _documents;
    private readonly ICadEmbeddedData _embeddedData;
    private readonly IBcfImporterExporter _bcfImporterExporter;
    private readonly ICollaborationIssueCameraAdapter? _cameraAdapter;
    private readonly IThumbnailCreator? _thumbnailCreator;
    private readonly IApiCaptureState? _captureState;
    private readonly IBimTrackClient? _bimTrack;
    /// <summary>
    /// Starts as an already completed task over an empty list, so AreIssuesLoaded is true before
    /// any load.
    /// </summary>
    private Task<ReadOnlyObservableCollection<ICollaborationIssue>> _issues = Task.FromResult(new ReadOnlyObservableCollection<ICollaborationIssue>([]));
    /// <summary>
    /// Replaced by each load. The collection that Issues wraps is this same one, so issues added
    /// here later, as FinalizeOrCancelIssueEditing does, show through Issues.
    /// </summary>
    private ObservableCollection<ICollaborationIssue> _loadedIssues = [];
    private IEmbeddedCollaborationIssuesProvider? _issuesProvider;
    private ICollaborationIssue? _activeIssue;
    private ICollaborationIssue? _hoveredIssue;
    private Exception? _loadError;

    public CollaborationPanelViewModel(ICadDocuments documents, ICadEmbeddedData embeddedData, IBcfImporterExporter bcfImporterExporter,
        ICollaborationIssueCameraAdapter? cameraAdapter = null, IThumbnailCreator? thumbnailCreator = null, IApiCaptureState? captureState = null,
        IBimTrackClient? bimTrack = null)
    {
        _documents = documents;
        _embeddedData = embeddedData;
        _bcfImporterExporter = bcfImporterExporter;
        _cameraAdapter = cameraAdapter;
        _thumbnailCreator = thumbnailCreator;
        _captureState = captureState;
        _bimTrack = bimTrack;
    }

    /// <summary>
    /// Sorts by Id, ascending; ImportViaBcf reloads with it.
    /// </summary>
    public static ListSortDescription DefaultSortDescription { get; } =
        new(TypeDescriptor.GetProperties(typeof(CollaborationIssue))[nameof(CollaborationIssue.Id)]!, ListSortDirection.Ascending);

    public IssueValidator IssueValidator { get; } = new();

    /// <summary>
    /// Set on each load, from the BIM-Track provider's snapshot or else empty. A view model keeps
    /// the instance it was made with in OpenIssue.
    /// </summary>
    public CollaborationSnapshotData CollaborationSnapshotData { get; private set; } = new();

    /// <summary>The editing view models of the listed issues, and of a new issue not saved yet.</summary>
    public ObservableCollection<CollaborationIssueViewModel> CollaborationIssues { get; } = [];

    /// <summary>
    /// Read only when a load starts, so a change takes effect on the next BeginLoadIssues.
    /// </summary>
    public CollaborationIssuesScope IssuesScope { get; set; } = CollaborationIssuesScope.Unarchived;

    public Task<ReadOnlyObservableCollection<ICollaborationIssue>> Issues
    {
        get => _issues;
        private set => SetProperty(ref _issues, value);
    }

    /// <summary>
    /// Computed, so it raises no change of its own; BeginLoadIssues and LoadIssuesAsync raise it.
    /// </summary>
    public bool AreIssuesLoaded => Issues.IsCompletedSuccessfully;

    public Exception? LoadError
    {
        get => _loadError;
        private set => SetProperty(ref _loadError, value);
    }

    public IEmbeddedCollaborationIssuesProvider? IssuesProvider
    {
        get => _issuesProvider;
        private set
        {
            // SetProperty is true only when the provider changed, and only then are the properties
            // that depend on it raised.
            if (SetProperty(ref _issuesProvider, value))
            {
                RaisePropertyChanged(nameof(HasExternalIssueSource));
                RaisePropertyChanged(nameof(CanCreateViewportScreenshot));
                RaisePropertyChanged(nameof(CanImportIssuesFromBcf));
            }
        }
    }

    /// <summary>The provider, when its issues are kept on a server.</summary>
    public IExternalCollaborationIssuesProvider? ExternalIssueProvider => IssuesProvider as IExternalCollaborationIssuesProvider;

    /// <summary>The provider's sign-in, when it needs one.</summary>
    public ICollaborationAuthenticator? Authenticator => IssuesProvider as ICollaborationAuthenticator;

    /// <summary>A screenshot of the renderer can be taken and kept with the document.</summary>
    public bool CanCreateViewportScreenshot => _thumbnailCreator != null && CanAccessIssuesStorage;

    /// <summary>
    /// Example: a finished load with no issues gives false with the help text, as it also does
    /// before a provider exists. LoadIssuesAsync raises this when it ends.
    /// </summary>
    public CollaborationOperationAvailability CanExportAllIssuesToBcf => AreIssuesLoaded && _loadedIssues.Count > 0 && IssuesProvider != null
        ? new(true, null)
        : new(false, Eltador.Localization.Collaboration.Issue_ExportButton_Disabled_Help);

    public CollaborationOperationAvailability CanImportIssuesFromBcf => CanAccessIssuesStorage
        ? new(true, null)
        : new(false, Eltador.Localization.Collaboration.Issue_ImportButton_Disabled_Help);

    public ICollaborationImageProvider? CollaborationImageProvider => IssuesProvider as ICollaborationImageProvider;

    public bool HasExternalIssueSource => IssuesProvider is { Source: CollaborationIssuesSource.Cloud or CollaborationIssuesSource.BimTrack };

    /// <summary>
    /// False with no provider, a closed document or one without embedded data, whatever the
    /// provider's source.
    /// </summary>
    public bool CanAccessIssuesStorage => IssuesProvider?.Document is { IsClosed: false, SupportsEmbeddedData: true };

    /// <summary>A new issue can be opened unless the one being edited has changes not saved.</summary>
    public bool CanReceiveNewIssue => !CollaborationIssues.Any(i => i.UnsavedChanges && i.IsValid);

    public ICollaborationIssue? ActiveIssue
    {
        get => _activeIssue;
        set => SetProperty(ref _activeIssue, value);
    }

    public ICollaborationIssue? HoveredIssue
    {
        get => _hoveredIssue;
        set => SetProperty(ref _hoveredIssue, value);
    }

    /// <summary>Loads the issues of the active document again; <see cref="Issues"/> tells when they are there.</summary>
    public void BeginLoadIssues(ListSortDescription sortDescription)
    {
        // Cleared first, so only the error of this load can be shown.
        LoadError = null;
        // With no active document the current provider is kept, and the load below runs with it,
        // or with none and yields an empty list.
        if (_documents.ActiveDocument is { } document)
        {
            var settings = CollaborationSettingsViewModel.ReadSettings(_embeddedData, document);
            // A BIM-Track project is used only when the settings name BIM-Track, both ids are
            // stored and the client exists. For example, stored ids without a client give null,
            // and the provider falls back to embedded data.
            var project = settings is { Source: CollaborationIssuesSource.BimTrack, HubId: { } hubId, ProjectId: { } projectId } && _bimTrack != null
                ? (hubId, projectId)
                : ((long HubId, long ProjectId)?)null;
            // An embedded provider reads as a null project, so it is kept while the settings stay
            // embedded. Switching between BIM-Track and embedded, to another project or to another
            // document replaces the provider.
            if (IssuesProvider?.Document != document || (IssuesProvider as BimTrackIssuesProvider)?.Project != project)
            {
                IssuesProvider = project is { } bimTrackProject
                    ? new BimTrackIssuesProvider(_bimTrack!, document, bimTrackProject.HubId, bimTrackProject.ProjectId)
                    : new EmbeddedCollaborationIssuesProvider(_embeddedData, document);
            }
        }
        // An embedded provider's load can finish before this assignment, in which case its own
        // AreIssuesLoaded notice came too early, so it is raised again here.
        Issues = LoadIssuesAsync(sortDescription);
        RaisePropertyChanged(nameof(AreIssuesLoaded));
    }

    public async Task<ICollaborationIssue> CreateNewIssueAsync(ICollaborationIssue? template)
    {
        // Throws when no load with an active document has happened yet.
        var provider = IssuesProvider ?? throw new InvalidOperationException("No document to add an issue to.");
        // The issue is only made here: it is neither stored nor listed nor opened until the caller
        // does so.
        var issue = provider.CreateIssue();
        template?.CopyValuesTo(issue);
        await Task.CompletedTask;
        return issue;
    }

    /// <summary>The view model of an issue opened for editing, made and listed on first use.</summary>
    public CollaborationIssueViewModel OpenIssue(ICollaborationIssue issue)
    {
        // Issues are compared by reference, so a reload that makes new issue objects also makes
        // new view models for them.
        var viewModel = CollaborationIssues.FirstOrDefault(i => i.Issue == issue);
        if (viewModel == null)
        {
            // The view model gets the provider, validator and snapshot data current at this
            // moment.
            viewModel = new CollaborationIssueViewModel(issue, IssuesProvider, IssueValidator, CollaborationSnapshotData);
            CollaborationIssues.Add(viewModel);
        }
        return viewModel;
    }

    /// <summary>
    /// Ends the editing of the active issue: a new issue that was saved joins the list; edits not
    /// saved are dropped.
    /// </summary>
    public void FinalizeOrCancelIssueEditing()
    {
        // Iterates over a copy because view models are removed from the collection inside the
        // loop.
        foreach (var editing in CollaborationIssues.ToArray())
        {
            // Edits of issues that already exist are reverted; new issues are not.
            if (editing.UnsavedChanges && editing.IsCreatingNew == false)
            {
                editing.Revert();
            }
            // The issue of a view model creating a new issue joins the loaded list once, which
            // also keeps that view model in the next step.
            if (editing.IsCreatingNew == true && !_loadedIssues.Contains(editing.Issue))
            {
                _loadedIssues.Add(editing.Issue);
            }
            // Every other view model goes unless its issue is the active one or a loaded one.
            if (editing.Issue != ActiveIssue && !_loadedIssues.Contains(editing.Issue))
            {
                CollaborationIssues.Remove(editing);
            }
        }
    }

    public async Task DeleteIssueAsync(ICollaborationIssue issue)
    {
        var provider = IssuesProvider ?? throw new InvalidOperationException("No document to delete the issue from.");
        // An issue with id 0 was never stored, so the provider is not asked to delete it.
        if (!issue.IsNewIssue())
        {
            await provider.DeleteIssueAsync(issue, CancellationToken.None);
        }
        _loadedIssues.Remove(issue);
        // When no view model is listed for the issue, null is removed, which changes nothing.
        CollaborationIssues.Remove(CollaborationIssues.FirstOrDefault(i => i.Issue == issue)!);
        if (ActiveIssue == issue)
        {
            ActiveIssue = null;
        }
    }

    /// <summary>Imports the issues of BCF files into the active document's issues, then lists them again.</summary>
    public async Task<IReadOnlyList<BcfImportResult>> ImportViaBcf(IEnumerable<string> files, ICollaborationIssuesProvider issuesProvider)
    {
        // Files are imported in order; an exception from one stops the rest and skips the reload.
        var results = new List<BcfImportResult>();
        foreach (var file in files)
        {
            // The provider has to be an embedded-data one, and any other type throws on this cast.
            // A null document name is passed as an empty string.
            results.Add(await _bcfImporterExporter.ImportAsync((IEmbeddedCollaborationIssuesProvider)issuesProvider, issuesProvider.Document.Name ?? string.Empty, file));
        }
        // Awaiting the reload means the results return after the list shows the imported issues; a
        // failed load throws here.
        BeginLoadIssues(DefaultSortDescription);
        await Issues;
        return results;
    }

    /// <summary>
    /// Takes a screenshot of the renderer for the viewport and keeps it with the document; a viewport
    /// without a camera gets the renderer's current one.
    /// </summary>
    public async Task CreateViewportScreenshotAsync(IViewport viewport)
    {
        var provider = IssuesProvider ?? throw new InvalidOperationException("No document to keep the screenshot with.");
        var thumbnailCreator = _thumbnailCreator ?? throw new InvalidOperationException("The renderer takes no screenshots.");
        // Checked only when a capture state was given; when it is unavailable the call throws with
        // its state.
        if (_captureState is { IsAvailable: false } captureState)
        {
            throw new CaptureStateCouldNotOccupyException(captureState.State);
        }
        var png = await thumbnailCreator.CreateViewportScreenshotAsync();
        // Decode gives null for data it cannot read; the bitmap is disposed once it is stored.
        using var bitmap = SKBitmap.Decode(png) ?? throw new InvalidDataException("The renderer's screenshot could not be read.");
        // An existing camera is kept, and only a missing one is taken from the renderer.
        if (viewport.CameraPosition == null)
        {
            _cameraAdapter?.SetCameraToCurrentEltadorCamera(viewport);
        }
        // The image's new id replaces the viewport's previous one.
        viewport.Image = await provider.StoreImageAsync(bitmap);
    }

    /// <summary>Marks the point at the centre of the renderer's view as the issue's position.</summary>
    public void SetIssuePosition(IViewport viewport)
    {
        var cameraAdapter = _cameraAdapter ?? throw new InvalidOperationException("The renderer's camera is not available.");
        viewport.Position = cameraAdapter.GetViewCenterPosition();
    }

    public Task ExportAllIssuesToBcfAsync(string filename)
    {
        var provider = IssuesProvider ?? throw new InvalidOperationException("No document to export the issues of.");
        // Exports the loaded list, including new issues that FinalizeOrCancelIssueEditing added to
        // it.
        return _bcfImporterExporter.ExportAsync(_loadedIssues, provider, provider.Document.Name ?? string.Empty, filename);
    }

    public void Dispose()
    {
        // The provider and the loaded list are left as they are.
        CollaborationIssues.Clear();
        ActiveIssue = null;
        HoveredIssue = null;
    }

    private async Task<ReadOnlyObservableCollection<ICollaborationIssue>> LoadIssuesAsync(ListSortDescription sortDescription)
    {
        try
        {
            // With no provider the result is an empty list and no call is made.
            var issues = IssuesProvider == null ? [] : await IssuesProvider.LoadIssuesAsync(IssuesScope, CancellationToken.None);
            CollaborationSnapshotData = (IssuesProvider as BimTrackIssuesProvider)?.SnapshotData ?? new CollaborationSnapshotData();
            // A new collection each time, so a list returned by an earlier load does not see later
            // changes.
            _loadedIssues = new ObservableCollection<ICollaborationIssue>(issues);
            // Drops view models of issues no longer loaded, except the active issue and issues
            // with id 0. The copy allows removing inside the loop.
            foreach (var stale in CollaborationIssues.Where(i => i.Issue != ActiveIssue && !i.Issue.IsNewIssue() && !_loadedIssues.Contains(i.Issue)).ToArray())
            {
                CollaborationIssues.Remove(stale);
            }
            foreach (var issue in _loadedIssues)
            {
                // OpenIssue leaves existing view models in place and makes one for each newly
                // loaded issue.
                OpenIssue(issue);
            }
            return new ReadOnlyObservableCollection<ICollaborationIssue>(_loadedIssues);
        }
        catch (Exception ex)
        {
            // Kept in user-facing form, unless it already is one, and then rethrown so the Issues
            // task faults.
            LoadError = ex as UserFriendlyException ?? new UserFriendlyException(ex.Message, ex);
            throw;
        }
        finally
        {
            // Runs on success and on failure, so bindings update in both cases.
            RaisePropertyChanged(nameof(AreIssuesLoaded));
            RaisePropertyChanged(nameof(CanExportAllIssuesToBcf));
        }
    }
}
