/*
 * Wraps one host material for the renderer side. It reads the material into renderer data through
 * the parser and writes renderer data back through the updater. It also keeps the display name,
 * the preview and the stored-settings version in step with the host. Calls made off the UI thread
 * go through the dispatcher, and each dispatched call first checks thread access and that the host
 * material still exists. The constructor runs Update once, so Name and Preview are set before the
 * object is used.
 */
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.Localization;
using Eltador.Materials;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;
using System;
using System.Threading.Tasks;
using Eltador.Sketchup.Plugin.Extensions;

namespace Eltador.Sketchup.Plugin.Materials;

public class SketchupMaterial : ICadMaterial
{
    public IMaterial Material { get; }
    public ICadDocument Document => _document;
    public string Name { get; private set; }
    public MaterialPreview Preview { get; private set; }
    /// <summary>
    /// True only when stored settings exist with a version below 1. A material with no stored
    /// settings has a null version, which fails the pattern, so it is never flagged.
    /// </summary>
    public bool RequiresPhotoRealUpgrade => _serializedSketchupMaterialVersion is < 1;

    private readonly SketchupDocument _document;
    private readonly ICadDispatcher _dispatcher;
    private readonly ISketchupMaterialParser _materialParser;
    private readonly ISketchupMaterialUpdater _materialUpdater;
    private readonly ISynchronizedEventQueue _eventQueue;

    /// <summary>
    /// Set by Update from the parser's out value. It stays null when the host material carries no
    /// stored settings.
    /// </summary>
    private int? _serializedSketchupMaterialVersion;

    public SketchupMaterial(SketchupDocument document,
        IMaterial material,
        ICadDispatcher dispatcher,
        ISketchupMaterialParser materialParser,
        ISketchupMaterialUpdater materialUpdater,
        ISynchronizedEventQueue eventQueue)
    {
        _document = document;
        _dispatcher = dispatcher;
        _materialParser = materialParser;
        _materialUpdater = materialUpdater;
        _eventQueue = eventQueue;

        Material = material;

        Update();
    }

    /// <summary>
    /// Same as <see cref="Read(TextureSourceOption?, out int?)"/> but can be called off thread and will execute on the
    /// sketchup UI thread and not on the Ruby VMs thread.
    /// </summary>
    /// <param name="textureSourceOption">The texture source option for the exporter. Used to request native textures or
    /// exported bitmaps</param>
    public async Task<Material> ReadAsync(TextureSourceOption textureSourceOption = TextureSourceOption.BitmapReadInlineOrCache)
    {
        // We do not execute this lambda on the same thread as the calling code as this call might come from the ruby VM thread
        // But we still need to access sketchup API's so we have to execute this from the sketchup UI thread
        // So here we pass the task to the UI thread and await the result. We are not blocking the ruby VM thread in the meantime
        return await _dispatcher.InvokeAsync(() =>
        {
            // The check runs inside the lambda on the UI thread, so the check and the read see the
            // same state of the host material. A deleted material throws here before any parsing.
            VerifyAccess();

            // The stored-settings version is discarded here; only Update records it.
            return Read(textureSourceOption, out _);
        });
    }

    /// <summary>
    /// Same as <see cref="Write(Eltador.Cad.Materials.Material)"/> but can be called off thread.
    /// The write happens on the sketchup UI thread and not on the Ruby VMs thread.
    /// </summary>
    public async Task WriteAsync(Material data)
    {
        // We do not execute this lambda on the same thread as the calling code as this call might come from the ruby VM thread
        // But we still need to access sketchup API's so we have to execute this from the sketchup UI thread
        // So here we pass the task to the UI thread and await the result. We are not blocking the ruby VM thread in the meantime
        await _dispatcher.InvokeAndFlushAsync(_eventQueue, () =>
        {
            VerifyAccess();
            Write(data);
        });
    }

    /// <summary>
    /// Should be called when we detect a change in the underlying sketchup material
    /// Updates preview canvas
    /// </summary>
    public void Update()
    {
        Name = Material.GetProperDisplayName();
        // A null texture option makes the parser build 1x1 bitmaps of the material colour instead
        // of extracting or caching images. This keeps the refresh cheap, so the preview is built
        // from colours, not from the real texture images.
        var data = Read(null, out var serializedMaterialVersion);
        _serializedSketchupMaterialVersion = serializedMaterialVersion;
        Preview = data.CreatePreview();
    }

    /// <summary>
    /// Forces the sketchup material to be updated with its current state.
    /// This will potentially trigger texture exports if needed and or material serialization if needed.
    /// </summary>
    public void ForceSketchupMaterialUpdate()
    {
        VerifyAccess();
        // Unlike Update, this reads with real texture sources, inline or cached. It then writes
        // the same data straight back, so the updater rewrites the host material from its own
        // current state.
        var data = Read(TextureSourceOption.BitmapReadInlineOrCache, out _);
        Write(data);
    }

    private Material Read(TextureSourceOption? textureSourceOption, out int? serializedSketchupMaterialVersion)
    {
        return _materialParser.ParseMaterial(Material, textureSourceOption, out serializedSketchupMaterialVersion);
    }

    private void Write(Material material)
    {
        // The updater runs inside a model operation, so all its changes to the host material are
        // grouped under the localized material-edit title.
        _document.Model.RunOperation(Localization.SketchUp.MaterialEdit_Title, () => { _materialUpdater.UpdateMaterial(Material, material); });
    }

    public void VerifyAccess()
    {
        // Thread access is checked before the deleted flag, so a call from the wrong thread fails
        // on the document check without reading the host material.
        _document.VerifyAccess();

        if (Material.IsDeleted)
            throw new ObjectInvalidException(this);
    }
}
