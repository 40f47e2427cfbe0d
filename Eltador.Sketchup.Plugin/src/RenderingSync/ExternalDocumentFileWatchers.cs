/*
 * Keeps every active external-file watcher, grouped by the unique id of the model that owns the
 * placeholder definition. AddFileWatcher creates a watcher through the factory unless that model
 * already has one reporting the same path. RemoveFileWatcher lets a single watcher drop itself,
 * and closing a document uninitializes and forgets all watchers of that model.
 */
using System.Collections.Generic;
using Eltador.Sketchup.Plugin.DependencyInjection;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Cad.Documents;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class ExternalDocumentFileWatchers : IExternalDocumentFileWatchers
{
    private readonly IExternalDocumentFileWatcherFactory _externalDocumentFileWatcherFactory;
    /// <summary>
    /// Keyed by model UniqueId; a list can stay empty after RemoveFileWatcher, since keys are
    /// removed only when the model's document closes.
    /// </summary>
    private readonly Dictionary<long, List<IExternalDocumentFileWatcher>> _fileWatchersPerModel = new();

    public ExternalDocumentFileWatchers(ISketchupDocuments documents,
        IExternalDocumentFileWatcherFactory externalDocumentFileWatcherFactory)
    {
        _externalDocumentFileWatcherFactory = externalDocumentFileWatcherFactory;
        // Closing a document tears down its watchers, so none outlive the model they update.
        documents.DocumentClosing += (_, e) =>
            RemoveAllModelFileWatchers((e.Document as SketchupDocument)!.UniqueId);
    }

    /// <inheritdoc cref="IExternalDocumentFileWatchers.AddFileWatcher"/>
    public void AddFileWatcher(IComponentDefinition definition)
    {
        var uniqueModelId = definition.Model.UniqueId;
        // Duplicates are checked only within the same model; the same file referenced from two
        // open models gets one watcher in each.
        if (_fileWatchersPerModel.TryGetValue(uniqueModelId, out var fileWatchers))
        {
            // There is already at least one file watcher for current document. We have to check whether there
            // is already one with the same filepath.
            var isFileAlreadyBeingWatched = fileWatchers.Exists(fileWatcher => fileWatcher.IsWatchingPathOfDefinition(definition));
            if (isFileAlreadyBeingWatched)
            {
                return;
            }

            var externalDocumentFileWatcher = _externalDocumentFileWatcherFactory.CreateExternalDocumentFileObserver(definition);
            fileWatchers.Add(externalDocumentFileWatcher);
        }
        else
        {
            // No list of file watchers exists for current model yet.
            _fileWatchersPerModel.Add(uniqueModelId, [_externalDocumentFileWatcherFactory.CreateExternalDocumentFileObserver(definition)]);
        }
    }

    /// <inheritdoc cref="IExternalDocumentFileWatchers.RemoveAllModelFileWatchers"/>
    public void RemoveAllModelFileWatchers(long uniqueModelId)
    {
        // Unknown ids, such as a model that never got a watcher, are a no-op.
        if (!_fileWatchersPerModel.TryGetValue(uniqueModelId, out var fileWatchers))
        {
            return;
        }

        foreach (var fileWatcher in fileWatchers)
        {
            fileWatcher.Uninitialize();
        }

        _fileWatchersPerModel.Remove(uniqueModelId);
    }

    /// <inheritdoc cref="IExternalDocumentFileWatchers.RemoveFileWatcher"/>
    public void RemoveFileWatcher(IExternalDocumentFileWatcher fileWatcher)
    {
        // Removes the instance from every model's list without calling Uninitialize; the caller
        // must already have stopped it, as OnExternalDocumentDeleted does.
        foreach (var fileWatchers in _fileWatchersPerModel.Values)
        {
            fileWatchers.Remove(fileWatcher);
        }
    }
}
