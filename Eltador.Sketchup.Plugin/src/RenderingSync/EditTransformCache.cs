/*
 * Keeps, for each open document, the global edit transform of each component definition along the
 * model's active editing path, so GetEditTransform can look it up later. Document opening and
 * closing events create and drop a document's cache, and opening also registers this instance as
 * the model's observer. Active-path changes, undo and redo call Update, which trims entries that
 * are no longer on the path and records the model's current EditTransform for the innermost
 * definition. Anything not cached resolves to the identity matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GlmSharp;
using Eltador.Cad.Documents;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class EditTransformCache : IEditTransformCache, IModelObserver
{
    /// <summary>
    /// One cache per document. An entry lives from DocumentOpening until DocumentClosing.
    /// </summary>
    private readonly Dictionary<SketchupDocument, ModelEditTransfromCache> _transformCache = new();

    private readonly ILogger _logger;
    private readonly ISketchupDocuments _documents;

    public EditTransformCache(ISketchupDocuments documents, ILogger logger)
    {
        _logger = logger;
        _documents = documents;
        _documents.DocumentOpening += OnDocumentOpening;
        _documents.DocumentClosing += OnDocumentClosing;
    }

    /// <summary>
    /// LastActivePath is the path seen by the previous Update. It is needed to work out which
    /// cached definitions are still valid.
    /// </summary>
    private class ModelEditTransfromCache
    {
        public IEntity[] LastActivePath { get; set; } = [];
        public Dictionary<IComponentDefinition, dmat4> GlobalTransforms { get; } = [];
    }

    private void OnDocumentOpening(object sender, DocumentOpenedEventArgs e)
    {
        var document = (SketchupDocument) e.Document;

        var model = document.Model;

        // The cache entry is added before the observer is registered, so Update always finds it.
        // Dictionary.Add throws if the same document opens twice without closing in between.
        _transformCache.Add(document, new());
        model.AddObserver(this);
    }

    private void OnDocumentClosing(object sender, DocumentClosedEventArgs e)
    {
        var document = (SketchupDocument) e.Document;

        _transformCache.Remove(document);
    }

    /// <summary>
    /// Returns identity for hosts that are not component definitions, for documents with no cache
    /// and for definitions with no cached transform.
    /// </summary>
    public dmat4 GetEditTransform(IEntitiesHost entitiesHost)
    {
        if (entitiesHost is not IComponentDefinition definition) return dmat4.Identity;

        var document = _documents.GetDocument(definition.Model);
        if (!_transformCache.TryGetValue(document, out var cache)) return dmat4.Identity;
        if (!cache.GlobalTransforms.TryGetValue(definition, out var transform)) return dmat4.Identity;
        return transform;
    }

    private void Update(IModel model)
    {
        var document = _documents.GetDocument(model);
        // Requires the document to have been registered in OnDocumentOpening; the indexer throws
        // otherwise.
        var cache = _transformCache[document];
        var lastActivePath = cache.LastActivePath;
        var globalTransforms = cache.GlobalTransforms;

        var activePath = model.GetActivePath();

        // Example: a last path of [A, B, C] and a new path of [A, D] share a prefix of 1. Only A's
        // definition is kept, and D's is then written with the current EditTransform.
        var commonPrefixLength = GetCommonPrefixLength(lastActivePath, activePath);

        // when we step out back to model root level, we remove everything
        if (commonPrefixLength == 0)
        {
            globalTransforms.Clear();
        }
        else // else we have to remove everything deeper than the lastCommonPath because they're no longer valid
        {
            var stillValidDefinitions = lastActivePath
                .Take(commonPrefixLength)
                .Select(GetDefinition)
                .ToHashSet();

            foreach (var definition in globalTransforms.Keys.Where(x => !stillValidDefinitions.Contains(x)).ToList())
            {
                globalTransforms.Remove(definition);
            }
        }

        if (activePath.Length > 0)
        {
            var leaf = activePath.Last();
            var definition = GetDefinition(leaf);

            // we can always update the definition at the end, no matter if it's new or if already exists, because it's
            // wrong for some reason (probably because we can't detect exiting a definition)
            globalTransforms[definition] = model.EditTransform;
        }

        // Warns when more than one level was entered at once, for example going from [A] to [A, B,
        // C]. The intermediate definition B gets no entry and resolves to identity.
        if (activePath.Length > commonPrefixLength + 1)
        {
            _logger.LogWarning($"Active Path changed from {Format(lastActivePath)} to {Format(activePath)}");
        }

        // Stored so the next Update compares against this path.
        _transformCache[document].LastActivePath = activePath;
    }

    /// <summary>
    /// Counts the leading entries that are equal by Equals, stopping at the shorter path. [A, B, C]
    /// against [A, B, D] gives 2, and [A] against [A, B] gives 1.
    /// </summary>
    private int GetCommonPrefixLength(IEntity[] path1, IEntity[] path2)
    {
        var commonPathLength = Math.Min(path1.Length, path2.Length);
        for (int i = 0; i < commonPathLength; i++)
        {
            if (!Equals(path1[i], path2[i])) return i;
        }
        return commonPathLength;
    }

    /// <summary>
    /// Every path entry is expected to be a group or a component instance; any other entity fails
    /// the cast.
    /// </summary>
    private IComponentDefinition GetDefinition(IEntity entity)
    {
        return entity is IGroup group
            ? group.Definition
            : ((IComponentInstance) entity).Definition;
    }

    private string Format(IEnumerable<IEntity> activePath) => string.Join(" -> ", activePath);

    /// <summary>
    /// Only active-path changes, undo and redo refresh the cache. The other observer callbacks do
    /// nothing.
    /// </summary>
    public void OnActivePathChanged(IModel model)
    {
        Update(model);
    }

    public void OnPreSaveModel(IModel model)
    {
    }

    public void OnPostSaveModel(IModel model)
    {
    }

    public void OnTransactionAbort(IModel model)
    {
    }

    public void OnTransactionCommit(IModel model)
    {
    }

    public void OnTransactionEmpty(IModel model)
    {
    }

    public void OnTransactionRedo(IModel model)
    {
        Update(model);
    }

    public void OnTransactionStart(IModel model)
    {
    }

    public void OnTransactionUndo(IModel model)
    {
        Update(model);
    }
}
