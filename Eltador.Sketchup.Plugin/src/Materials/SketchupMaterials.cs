/*
 * Keeps a per-document cache that maps each native host material to its wrapper, and exposes it
 * through async API calls and change events. Document open and close events create and drop a
 * document's cache. Host material and attribute-dictionary observer callbacks then keep the cache
 * in sync and raise added, removed, changed and selection events through the synchronized event
 * queue. API calls run on the dispatcher and check document access first. While this class itself
 * sets the host's current material, a flag mutes the observer callbacks that follow.
 */
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.Extensions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;
using Eltador.Async;
using Eltador.Extensions;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.DependencyInjection;
using Eltador.Tasking;

namespace Eltador.Sketchup.Plugin.Materials;

public class SketchupMaterials : ICadMaterials, IMaterialsObserver, IEntityObserver
{
    private readonly ISketchupDocuments _documents;
    private readonly ISketchupMaterialFactory _materialFactory;
    private readonly ICadDispatcher _dispatcher;
    private readonly ILogger _logger;
    private readonly ISketchupMaterialUpdater _materialUpdater;
    private readonly ISynchronizedEventQueue _eventQueue;

    /// <summary>
    /// True only while SelectMaterialWithSuppressedSelectionEvent is setting the current material.
    /// Both OnMaterialSetCurrent and OnMaterialAdd return early while it is set.
    /// </summary>
    private bool _suppressSelectionEvent;

    public SketchupMaterials(
        ISketchupDocuments documents,
        ISketchupMaterialFactory materialFactory,
        ICadDispatcher dispatcher,
        ILogger logger,
        ISketchupMaterialUpdater materialUpdater,
        ISynchronizedEventQueue eventQueue)
    {
        _documents = documents;
        _materialFactory = materialFactory;
        _dispatcher = dispatcher;
        _logger = logger;
        _materialUpdater = materialUpdater;
        _eventQueue = eventQueue;

        _documents.DocumentOpening += OnDocumentOpening;
        _documents.DocumentClosing += OnDocumentClosing;
    }

    /// <summary>
    /// The outer key is the open document and the inner key the native material. Indexer lookups
    /// throw KeyNotFoundException for documents never opened or already closed, and for native
    /// materials that were never cached.
    /// </summary>
    private readonly Dictionary<ICadDocument, Dictionary<IMaterial, SketchupMaterial>> _allMaterials = new();

    public bool AreMaterialEventsSupported => true;
    public TextureTransformationUnit TextureTransformationUnit
        => TextureTransformationUnit.US_INCHES;

    private void OnDocumentOpening(object? sender, DocumentOpenedEventArgs e)
    {
        var document = (SketchupDocument)e.Document;
        IModel model = document.Model;
        // The observer is registered before the cache is built. Each material's attribute
        // dictionary is observed inside CreateMaterial.
        model.Materials.AddObserver(this);
        Dictionary<IMaterial, SketchupMaterial> newMaterialMap = model.Materials.GetAllMaterials()
            .ToDictionary(x => x, x => CreateMaterial(document, x));
        _allMaterials[document] = newMaterialMap;
        if (model.Materials.Current != null)
        {
            // The current material is looked up in the fresh map, so it must be among
            // GetAllMaterials. A failed upgrade is only logged.
            TryUpdateMaterialToPhotoReal(newMaterialMap[model.Materials.Current]);
        }
    }

    private void OnDocumentClosing(object? sender, DocumentClosedEventArgs e)
    {
        // Only the cache is dropped; no observer is removed here.
        _allMaterials.Remove(e.Document);
    }

    public async Task<ICadMaterial[]> GetAllMaterialsAsync(ICadDocument document)
    {
        return await _dispatcher.InvokeAsync(() =>
        {
            VerifyAccess(document);
            return _allMaterials[document].Values.ToArray<ICadMaterial>();
        }, DispatchSource.Api);
    }

    public async Task<(ICadMaterial, MaterialImportResult)> ImportMaterialAsync(
        ICadDocument document,
        string name,
        Material material)
    {
        (SketchupMaterial importedMaterial, MaterialImportResult materialImportResult) =
            await _dispatcher.InvokeAndFlushAsync(_eventQueue, () =>
            {
                IModel model = GetVerifiedModel(document);

                // All host changes below form one operation named after the import undo step.
                return model.RunOperation(Localization.SketchUp.MaterialEdit_Import_UndoStep_Name, () =>
                {
                    // Matching is by DisplayName, ignores case and takes the first hit, so
                    // importing "Oak" when "OAK" exists updates that material.
                    IMaterial? nativeMaterial = GetNativeMaterial(model, name);
                    SketchupMaterial sketchupMaterial;
                    MaterialImportResult materialImportResult;
                    if (nativeMaterial == null)
                    {
                        // Create a new native material. Store in Eltador-readable format
                        nativeMaterial = model.Materials.Add(name);
                        materialImportResult = MaterialImportResult.SUCCEEDED;
                        _materialUpdater.UpdateMaterial(nativeMaterial, material);
                        sketchupMaterial = CreateMaterial((SketchupDocument)document, nativeMaterial);
                        _allMaterials[document][nativeMaterial] = sketchupMaterial;
                        SelectMaterialWithSuppressedSelectionEvent(model, nativeMaterial);
                    }
                    else
                    {
                        // SketchUp material with same name exists already
                        materialImportResult = MaterialImportResult.SAME_NAME_EXISTS;
                        // An existing material is overwritten in place and its cached wrapper is
                        // reused, so it must already be in this document's cache.
                        _materialUpdater.UpdateMaterial(nativeMaterial, material);
                        sketchupMaterial = _allMaterials[document][nativeMaterial];
                    }

                    // required for showing thumbnail correctly in Material editor
                    SelectMaterialWithSuppressedSelectionEvent(model, nativeMaterial);

                    // MaterialAdded is raised only for a newly created material. A selection
                    // change is raised in both cases because the muted setter produces no observer
                    // event.
                    if (materialImportResult == MaterialImportResult.SUCCEEDED)
                    {
                        RaiseMaterialAdded(sketchupMaterial);
                    }
                    RaiseSelectedMaterialChanged(sketchupMaterial);
                    return (sketchupMaterial, materialImportResult);
                });
            }, DispatchSource.Api);

        return (importedMaterial, materialImportResult);
    }

    private IMaterial? GetNativeMaterial(IModel model, string name)
    {
        return model.Materials.GetAllMaterials()
            .FirstOrDefault(m => m.DisplayName.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    public Task<string> SanitizeMaterialNameAsync(string materialName)
    {
        // save the name within the limits of SketchUp. No restrictions are made.
        // this value seem to be a hard limit before SketchUp's "Import..." window stops working
        int allowedLength = Math.Min(materialName.Length, 29990);
        // A 30000-character name becomes its first 29990 characters; shorter names come back
        // unchanged.
        return Task.FromResult(materialName[..allowedLength]);
    }

    public async Task<MaterialNameValidationResult> ValidateMaterialNameAsync(
        ICadDocument document,
        string materialName)
    {
        return await _dispatcher.InvokeAsync(() =>
        {
            IModel model = GetVerifiedModel(document);
            // Every name is accepted; the result only reports how many existing materials share
            // it, ignoring case. For example, "Wood" gives 2 when "wood" and "WOOD" exist.
            return new MaterialNameValidationResult()
            {
                IsNameValid = true,
                NumberOfNameDuplicates = model.Materials.GetAllMaterials()
                    .Count(m => m.DisplayName.Equals(materialName, StringComparison.OrdinalIgnoreCase)),
            };
        }, DispatchSource.Api);
    }

    public Task<ICadMaterial[]> GetAppearanceGroupAsync(ICadMaterial material)
    {
        // Each material forms its own one-element appearance group.
        return Task.FromResult<ICadMaterial[]>([material]);
    }

    public async Task SelectMaterialAsync(ICadMaterial? material)
    {
        await _dispatcher.InvokeAsync(() =>
        {
            // A null material clears the active document's selection. With no active document,
            // null falls through to the type check and throws ArgumentException.
            if (material == null && _documents.ActiveDocument != null)
            {
                var document = (SketchupDocument)_documents.ActiveDocument;
                SelectMaterialWithSuppressedSelectionEvent(document.Model, null);
                return;
            }
            if (material is not SketchupMaterial sketchupMaterial)
            {
                throw new ArgumentException("Only SketchupMaterials can be selected", nameof(material));
            }

            sketchupMaterial.VerifyAccess();
            // The upgrade runs before the selection is made. The selection is made with events
            // muted, so this call raises no SelectedMaterialChanged.
            TryUpdateMaterialToPhotoReal(material);
            SelectMaterialWithSuppressedSelectionEvent(sketchupMaterial.Material.Model,
                sketchupMaterial.Material);
        }, DispatchSource.Api);
    }

    private void SelectMaterialWithSuppressedSelectionEvent(IModel model, IMaterial? material)
    {
        // The finally block resets the flag even when the host's setter throws, so later host
        // events are not muted for good.
        try
        {
            _suppressSelectionEvent = true;
            model.Materials.Current = material;
        }
        finally
        {
            _suppressSelectionEvent = false;
        }
    }

    public event EventHandler<MaterialAddedEventArgs>? MaterialAdded;
    public event EventHandler<MaterialRemovedEventArgs>? MaterialRemoved;
    public event EventHandler<MaterialChangedEventArgs>? MaterialChanged;
    public event EventHandler<SelectedMaterialChangedEventArgs>? SelectedMaterialChanged;
    public event EventHandler<MaterialEditorOpenEventArgs>? OpenMaterialEditorRequested;

    public async Task RequestOpenMaterialEditorAsync()
    {
        // Runs without the dispatcher. The editor receives the active document's current material,
        // or null when there is no active SketchupDocument.
        ICadMaterial? selectedMaterial = _documents.ActiveDocument is SketchupDocument sketchupDocument
            ? GetCadMaterial(sketchupDocument.Model.Materials.Current)
            : null;
        await OpenMaterialEditorRequested.InvokeAsync(this, new MaterialEditorOpenEventArgs
        {
            SelectedMaterial = selectedMaterial,
        });
    }

    public event EventHandler<AsyncEventArgs>? OpenMaterialLibraryRequested;

    public async Task RequestOpenMaterialLibraryAsync()
    {
        await OpenMaterialLibraryRequested.InvokeAsync(this, new AsyncEventArgs());
    }

    public void OnMaterialAdd(IMaterial material)
    {
        // Adds that happen while this class sets a selection are skipped, and an already cached
        // material is only logged. MaterialAdded is therefore raised once per native material that
        // reaches this method.
        if (_suppressSelectionEvent) return;

        SketchupDocument document = _documents.GetDocument(material.Model);
        if (_allMaterials[document].ContainsKey(material))
        {
            _logger.LogDebug($"Added material already in cache: {material}");
            return;
        }

        SketchupMaterial sketchupMaterial = CreateMaterial(document, material);
        _allMaterials[document][material] = sketchupMaterial;

        RaiseMaterialAdded(sketchupMaterial);
    }

    /// <summary>
    /// Removed material is available via material.Material.IsDeleted
    /// </summary>
    public void OnMaterialRemove(IMaterial? material)
    {
        // A null argument gives no material, so every document's cache is scanned for entries
        // whose native material reports IsDeleted.
        if (material == null)
        {
            RemoveDeletedMaterials();
        }
        else
        {
            RemoveSpecificMaterial(material);
        }
    }

    private void RemoveDeletedMaterials()
    {
        foreach ((ICadDocument model, Dictionary<IMaterial, SketchupMaterial> modelMaterial) in _allMaterials)
        {
            foreach ((IMaterial nativeMaterial, SketchupMaterial material) in
                     modelMaterial.Where(x => x.Key.IsDeleted))
            {
                _allMaterials[model].Remove(nativeMaterial);
                _eventQueue.Invoke(MaterialRemoved, this, new MaterialRemovedEventArgs
                {
                    Material = material,
                });
            }
        }
    }

    private void RemoveSpecificMaterial(IMaterial material)
    {
        foreach (Dictionary<IMaterial, SketchupMaterial> materialCache in _allMaterials.Values)
        {
            // The first document cache that holds the material loses it and raises
            // MaterialRemoved. A material found in no cache is logged as an error and raises no
            // event.
            if (materialCache.Remove(material, out SketchupMaterial? cachedMaterial))
            {
                _eventQueue.Invoke(MaterialRemoved, this, new MaterialRemovedEventArgs
                {
                    Material = cachedMaterial,
                });
                return;
            }
        }
        _logger.LogError($"Removed material not in cache: {material}");
    }

    public void OnMaterialChange(IMaterial material)
    {
        // A material without a model is resolved against the active document.
        ICadDocument document = material.Model != null
            ? _documents.GetDocument(material.Model)
            : _documents.ActiveDocument;
        if (!_allMaterials[document].TryGetValue(material, out SketchupMaterial? cachedMaterial))
        {
            _logger.LogError($"Changed material not in cache: {material}");
            return;
        }

        IAttributeDictionary? materialAttributes = material.AttributeDictionary("Eltador.Material", false);
        if (materialAttributes != null)
        {
            // Removing before adding keeps a single registration. It also makes sure an attribute
            // dictionary created after the material was cached gets observed.
            materialAttributes.RemoveObserver(this);
            materialAttributes.AddObserver(this);
        }

        // The wrapper is refreshed from the native material before listeners see the change event.
        cachedMaterial.Update();
        _eventQueue.Invoke(MaterialChanged, this, new MaterialChangedEventArgs
        {
            Material = cachedMaterial,
        });
    }

    public void OnMaterialUndoRedo(IMaterial material)
    {
        // Undo and redo are handled exactly like an ordinary change.
        OnMaterialChange(material);
    }

    public void OnMaterialSetCurrent(IMaterial? material)
    {
        // Selections made through SelectMaterialWithSuppressedSelectionEvent are ignored here.
        // Host-driven selections are upgraded if needed and then announced, with null meaning
        // nothing is selected.
        if (_suppressSelectionEvent) return;

        ICadMaterial? cadMaterial = GetCadMaterial(material);
        TryUpdateMaterialToPhotoReal(cadMaterial);
        RaiseSelectedMaterialChanged(cadMaterial);
    }

    private void TryUpdateMaterialToPhotoReal(ICadMaterial? cadMaterial)
    {
        // Only cached wrappers flagged for the upgrade are touched. Exceptions are logged and
        // swallowed, so opening a document or changing the selection still goes ahead.
        if (cadMaterial is not SketchupMaterial sketchupMaterial || !sketchupMaterial.RequiresPhotoRealUpgrade)
        {
            return;
        }

        try
        {
            sketchupMaterial.ForceSketchupMaterialUpdate();
        }
        catch (Exception e)
        {
            _logger.LogException(e, $"Couldn't make the Photoreal upgrade step for \"{cadMaterial.Name}\".");
        }
    }

    private ICadMaterial? GetCadMaterial(IMaterial? material)
    {
        if (material == null) return null;
        // A material with no model is not looked up in the cache; it is handed to the factory as a
        // library material.
        if (material.Model == null!) return _materialFactory.CreateLibraryMaterial(material);

        SketchupDocument document = _documents.GetDocument(material.Model!);
        SketchupMaterial cadMaterial = _allMaterials[document][material];
        return cadMaterial;
    }

    public void OnChangeEntity(IEntity entity)
    {
        // Attribute dictionary changes are mapped to the material two parent levels up, so edits
        // to the material's stored data arrive as ordinary material change events.
        if (entity is IAttributeDictionary)
        {
            IEntity? parent = entity.Parent;
            if (parent != null)
            {
                if (parent.Parent is IMaterial material)
                {
                    OnMaterialChange(material);
                }
            }
        }
    }

    public void OnEraseEntity(IEntity entity)
    {
    }

    private SketchupMaterial CreateMaterial(SketchupDocument document, IMaterial material)
    {
        // The dictionary is observed only when the call returns one; OnMaterialChange repeats this
        // registration later.
        IAttributeDictionary? attributeDictionary = material.AttributeDictionary("Eltador.Material", false);
        attributeDictionary?.AddObserver(this);
        return _materialFactory.CreateMaterial(document, material);
    }

    private void RaiseMaterialAdded(ICadMaterial cadMaterial)
    {
        _eventQueue.Invoke(MaterialAdded, this, new MaterialAddedEventArgs
        {
            Material = cadMaterial,
        });
    }

    private void RaiseSelectedMaterialChanged(ICadMaterial? cadMaterial)
    {
        _eventQueue.Invoke(SelectedMaterialChanged, this, new SelectedMaterialChangedEventArgs
        {
            SelectedMaterial = cadMaterial,
        });
    }

    private void VerifyAccess(ICadDocument document)
    {
        GetVerifiedModel(document);
    }

    private IModel GetVerifiedModel(ICadDocument document)
    {
        // The cast throws InvalidCastException for any other document type, and VerifyAccess must
        // pass before the model is returned.
        var sketchupDocument = (SketchupDocument)document;
        sketchupDocument.VerifyAccess();
        return sketchupDocument.Model;
    }
}
