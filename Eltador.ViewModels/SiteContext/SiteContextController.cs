/*
 * Keeps the site context of the renderer's active document in step with that document's embedded
 * data. The data is stored as one JSON object under a single fixed identifier and read back by
 * Load. Load runs at construction, when the active document changes, and when the store reports
 * that identifier created, modified or deleted. Setting Data resets PendingTransformation to the
 * stored placement; edits reach the document only through ApplyTransformationAsync. An import
 * fetches the site data, waits for write access and stores it, and shows it only if its document
 * is still the active one.
 */
using System.ComponentModel;
using System.Text.Json;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.SiteContext;
using Eltador.SiteContext.MapData;

namespace Eltador.ViewModels.SiteContext;

public class SiteContextController : ObservableObject, ISiteContextController
{
    /// <summary>The one object a document keeps its site context in.</summary>
    private static readonly DataObjectIdentifier StoredDataIdentifier = new(new Guid("5c6a1b1e-7f0d-4c55-9a52-3e0f5d1a2b7c"), "SiteContext");

    private readonly ISiteDataService _siteDataService;
    private readonly ICadEmbeddedDataObjects _store;
    private readonly IRendererActiveDocumentObserver _activeDocument;
    private SiteContextDocumentData? _data;
    private SiteContextTransformation _pendingTransformation;
    /// <summary>
    /// Captured on the thread that constructs the controller; store change notifications are handed
    /// back to it through PostOrRun.
    /// </summary>
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;

    public SiteContextController(ISiteDataService siteDataService, ICadEmbeddedData embeddedData, IRendererActiveDocumentObserver activeDocument)
    {
        _siteDataService = siteDataService;
        _store = embeddedData.SiteContextData;
        _activeDocument = activeDocument;
        // Only changes of Source trigger a reload; the handler is registered through the weak
        // event helper with this controller as its owner.
        PropertyChangedWeakEventManager.AddHandler(_activeDocument, ActiveDocument_OnPropertyChanged, this, nameof(IRendererActiveDocumentObserver.Source));
        _store.DataObjectsModified += WeakEventHandler.Build<DataObjectsModifiedEventArgs>(Store_OnDataObjectsModified, this, h => _store.DataObjectsModified -= h);
        // Runs last, once _store and _activeDocument are set, which it reads.
        Load();
    }

    public ICadDocument? Document => _activeDocument.Source;

    public SiteContextDocumentData? Data
    {
        get => _data;
        private set
        {
            if (SetProperty(ref _data, value))
            {
                // Any new Data (load, import, removal) drops an edited placement:
                // PendingTransformation returns to the stored one, or to the default
                // transformation when Data is null.
                PendingTransformation = value?.Transformation ?? default;
            }
        }
    }

    public SiteContextTransformation PendingTransformation
    {
        get => _pendingTransformation;
        set
        {
            if (SetProperty(ref _pendingTransformation, value))
            {
                // HasPendingTransformationChanges is derived, so it is announced here. For
                // example, a stored rotation of 0 with a pending rotation of 15 makes it true.
                RaisePropertyChanged(nameof(HasPendingTransformationChanges));
            }
        }
    }

    /// <summary>
    /// False whenever nothing is stored, even if PendingTransformation is not the default.
    /// </summary>
    public bool HasPendingTransformationChanges => Data is { } data && data.Transformation != PendingTransformation;

    public async Task ImportAsync(SiteContextImportParameters parameters, IProgressInfo progress, IDocumentAccess documentAccess, CancellationToken cancellationToken)
    {
        var title = progress.Title;
        var area = new SiteArea(parameters.AreaCenter, parameters.AreaSize, parameters.AreaRotation);
        var siteData = await _siteDataService.GetSiteDataAsync(area, parameters.ImportTopography,
            new Progress<int>(percent => progress.SetProgress(Math.Clamp(percent * 9 / 10, 0, 90), title)), cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();

        // Terrain was requested but the service returned none, so the import stops before anything
        // is written.
        if (parameters.ImportTopography && siteData.Terrain is null)
        {
            throw new ElevationException(Localization.SiteContext.NoElevationData_Error_Body);
        }

        // The model's place is where the area centre would sit without the area's own offset.
        var offset = LocalOffset(parameters.AreaCenter, parameters.CurrentGeoLocation);
        // New data starts with no hidden ids and places the site context at the computed offset,
        // at zero height and with the model's own rotation.
        var data = new SiteContextDocumentData(parameters.CurrentGeoLocation, parameters.AreaSize, parameters.AreaRotation,
            parameters.CadModelRotation, siteData, [], new SiteContextTransformation(offset.X, offset.Y, 0, parameters.CadModelRotation));

        // Write access is awaited only after the download; a cancellation while waiting throws
        // before anything is stored.
        await documentAccess.WaitForAccessibilityAsync(cancellationToken);
        progress.SetProgress(95, title);
        await StoreAsync(documentAccess.Document, data);
        // The active document may have changed during the import. The data is stored in the
        // document it was imported for, but Data is updated only if that document is still the
        // active one.
        if (documentAccess.Document == Document)
        {
            Data = data;
        }
        progress.SetProgress(100, title);
    }

    public async Task SaveVisibilityAsync(IReadOnlyCollection<string> hiddenIds)
    {
        if (Data is not { } data || Document is not { } document)
        {
            return;
        }
        var changed = data with { HiddenIds = hiddenIds.ToArray() };
        await StoreAsync(document, changed);
        // Writes the field instead of using the Data setter, so an edited but unapplied placement
        // survives a visibility save.
        _data = changed;
        RaisePropertyChanged(nameof(Data));
    }

    public async Task ApplyTransformationAsync()
    {
        if (Data is not { } data || Document is not { } document)
        {
            return;
        }
        var changed = data with { Transformation = PendingTransformation };
        await StoreAsync(document, changed);
        // Bypasses the Data setter so PendingTransformation is kept. It now equals the stored
        // placement, so HasPendingTransformationChanges becomes false and is announced.
        _data = changed;
        RaisePropertyChanged(nameof(Data));
        RaisePropertyChanged(nameof(HasPendingTransformationChanges));
    }

    public void DiscardTransformation() => PendingTransformation = Data?.Transformation ?? default;

    public async Task RemoveAsync()
    {
        if (Document is not { } document)
        {
            return;
        }
        if (document.IsClosed)
        {
            throw new DocumentClosedException(document);
        }
        // Deletes the stored object, then clears Data, which also resets the pending placement to
        // the default.
        await _store.ExecuteOperationsAsync(document, [new DeleteEmbeddedDataOperation(StoredDataIdentifier)]);
        Data = null;
    }

    private async Task StoreAsync(ICadDocument document, SiteContextDocumentData data)
    {
        if (document.IsClosed)
        {
            throw new DocumentClosedException(document);
        }
        // The whole record, site data included, is serialized and written again on every store.
        var json = JsonSerializer.Serialize(data);
        await _store.ExecuteOperationsAsync(document, [new SetEmbeddedDataOperation(new DataObject(StoredDataIdentifier, json))]).ConfigureAwait(false);
    }

    private void Load()
    {
        var document = Document;
        // A missing or closed document yields no data; otherwise the stored JSON is deserialized
        // back into the record.
        var stored = document is { IsClosed: false } ? _store.GetStoredData(document, StoredDataIdentifier) : null;
        Data = stored is null ? null : JsonSerializer.Deserialize<SiteContextDocumentData>(stored.Data);
    }

    private void ActiveDocument_OnPropertyChanged(object? sender, PropertyChangedEventArgs e) => Load();

    private void Store_OnDataObjectsModified(object? sender, DataObjectsModifiedEventArgs e)
    {
        // Changes made by another writer (an undo in the host, another session) are read back, on the UI thread the
        // views read the site context on (the CAD raises its changes on its own).
        if (e.Document == Document
            && (e.Deleted.Contains(StoredDataIdentifier) || e.Created.Concat(e.Modified).Any(o => o.Identifier == StoredDataIdentifier)))
        {
            // Posted rather than run inline; Load reads the store again instead of using the
            // objects carried by the event.
            _context.PostOrRun(Load);
        }
    }

    /// <summary>Metres east and north of <paramref name="origin"/> to <paramref name="target"/> (equirectangular, fine for a few kilometres).</summary>
    public static SitePoint LocalOffset(GeoLocation origin, GeoLocation target)
    {
        // Metres in one degree of latitude; a degree of longitude shrinks with cos(latitude). At
        // an origin latitude of 60°, a target 0.001° further east gives 0.001 × 111320 × 0.5 ≈
        // 55.7 m east.
        const double metresPerDegree = 111_320;
        var latitude = (double)origin.Latitude * Math.PI / 180;
        return new SitePoint(
            ((double)target.Longitude - (double)origin.Longitude) * metresPerDegree * Math.Cos(latitude),
            ((double)target.Latitude - (double)origin.Latitude) * metresPerDegree);
    }
}
