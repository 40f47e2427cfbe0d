/*
 * Watches, for one model, the external file that each component definition's attributes point to,
 * and calls UpdateProxyComponent for that definition when the file changes. Initialize hooks the
 * model, its definitions and its entities, then runs OnComponentAdded on every existing
 * definition. After that, the SketchUp callbacks all funnel into ReloadFileWatcher, which reads
 * the path from the definition and keeps at most one watcher per definition in
 * _externalDocumentWatchers. Definitions with no attribute-dictionaries collection wait in
 * _definitionsWithoutAttributeDictionary until OnElementModified sees one appear. Uninitialize
 * disposes every watcher and empties both collections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Eltador.Cad.CustomObjects;
using Eltador.FileSystem;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

using ICadDispatcher = Eltador.Threading.ICadDispatcher;

namespace Eltador.Sketchup.Plugin.RenderingSync.Observers
{
    public interface IExternalDocumentFileObserver
    {
        void Initialize(IModel model);

        void Uninitialize();
    }

    public partial class ExternalDocumentFileObserver : IExternalDocumentFileObserver,
                                                        IDefinitionsObserver,
                                                        IModelObserver,
                                                        IEntityObserver,
                                                        IEntitiesObserver
    {
        /// <summary>
        /// Holds the one live watcher for each definition; ReloadFileWatcher is where entries are
        /// added or replaced, and each watcher's Path and Filter are what a newly read path is
        /// compared against.
        /// </summary>
        private readonly Dictionary<IComponentDefinition, IFileSystemWatcher> _externalDocumentWatchers = new();
        private readonly SerializedExternalDocumentAttributesSerializer _externalDocumentAttributesSerializer;
        private readonly CustomObjectSerializer _customObjectSerializer;
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly ICadDispatcher _dispatcher;
        private readonly ILogger _logger;
        private readonly ISketchup _sketchup;
        private readonly CurrentRenderingStateProvider _currentRenderingStateProvider;
        /// <summary>
        /// Definitions whose AttributeDictionaries was null when last seen; OnElementModified uses
        /// membership here to notice when such a definition gains or loses its collection.
        /// </summary>
        private readonly HashSet<IComponentDefinition> _definitionsWithoutAttributeDictionary = new();
        private IModel _model;

        public ExternalDocumentFileObserver(
            SerializedExternalDocumentAttributesSerializer externalDocumentAttributesSerializer,
            CustomObjectSerializer customObjectSerializer,
            IFileSystemProvider fileSystemProvider,
            ICadDispatcher dispatcher,
            ILogger logger,
            ISketchup sketchup,
            CurrentRenderingStateProvider currentRenderingStateProvider)
        {
            _externalDocumentAttributesSerializer = externalDocumentAttributesSerializer;
            _customObjectSerializer = customObjectSerializer;
            _fileSystemProvider = fileSystemProvider;
            _dispatcher = dispatcher;
            _logger = logger;
            _sketchup = sketchup;
            _currentRenderingStateProvider = currentRenderingStateProvider;
        }

        public void Initialize(IModel model)
        {
            // The casts pick the AddObserver overload for each observer interface, since this
            // class implements several of them.
            _model = model;
            model.AddObserver((IDefinitionsObserver)this);
            model.AddObserver((IModelObserver)this);
            model.Entities.AddObserver(this);

            foreach (IComponentDefinition definition in model.Definitions())
            {
                // Each definition is wired in its own try, so a failing one is logged and the rest
                // are still watched.
                try
                {
                    OnComponentAdded(definition);
                }
                catch (Exception exception)
                {
                    _logger.LogException(exception);
                }
            }
        }

        public void Uninitialize()
        {
            // A closed model is not touched, as SketchupRenderingSession.UnregisterModelObservers does.
            if (_model != null && _model.IsValid)
            {
                _model.RemoveObserver((IDefinitionsObserver)this);
                _model.RemoveObserver((IModelObserver)this);
                _model.Entities.RemoveObserver(this);

                // OnComponentAdded also observes each definition's dictionaries, whose changes
                // would otherwise still create watchers.
                foreach (IComponentDefinition definition in _model.Definitions())
                {
                    IAttributeDictionaries attributeDictionaries = definition.AttributeDictionaries;
                    attributeDictionaries?.RemoveObserver(this);
                    attributeDictionaries?["Eltador.Proxy"]?.RemoveObserver(this);
                }
            }

            _model = null;

            foreach (IFileSystemWatcher proxyFileWatcher in _externalDocumentWatchers.Values)
            {
                // Each watcher is deactivated before it is disposed, the same teardown order
                // ReloadFileWatcher uses.
                proxyFileWatcher.Deactivate();
                proxyFileWatcher.Dispose();
            }

            // Both collections are emptied, so the instance keeps no references to the model's
            // definitions afterwards.
            _externalDocumentWatchers.Clear();
            _definitionsWithoutAttributeDictionary.Clear();
        }

        #region Proxy/Original Component Observers

        /// <summary>
        /// Subscribes to the definition's attribute-dictionaries collection so that a proxy
        /// dictionary added later reaches OnChangeEntity; if the Eltador.Proxy dictionary already
        /// exists, it is observed too and the watcher is built now.
        /// </summary>
        public void OnComponentAdded(IComponentDefinition definition)
        {
            IAttributeDictionaries attributeDictionaries = definition.AttributeDictionaries;
            // A null collection cannot be observed, so the definition waits until
            // OnElementModified sees a collection and calls back here.
            if (attributeDictionaries == null)
            {
                _definitionsWithoutAttributeDictionary.Add(definition);
                return;
            }

            attributeDictionaries.AddObserver(this);
            IAttributeDictionary proxyDict = attributeDictionaries["Eltador.Proxy"];
            if (proxyDict != null)
            {
                proxyDict.AddObserver(this);
                ReloadFileWatcher(definition);
            }
        }

        /// <summary>
        /// The callback does not say which definition went, so every watched definition is checked
        /// for IsDeleted instead.
        /// </summary>
        public void OnComponentRemoved() => CheckForDeletedComponents();

        #endregion

        #region Proxy Component Observer

        public void OnActivePathChanged(IModel model) {}

        public void OnPreSaveModel(IModel model) {}

        public void OnPostSaveModel(IModel model) {}

        public void OnTransactionAbort(IModel model) {}

        public void OnTransactionCommit(IModel model) {}

        public void OnTransactionEmpty(IModel model) {}

        /// <summary>
        /// Undo and redo can bring definitions in or out, so watched definitions are rechecked for
        /// deletion here and on undo.
        /// </summary>
        public void OnTransactionRedo(IModel model) => CheckForDeletedComponents();

        public void OnTransactionStart(IModel model) {}

        public void OnTransactionUndo(IModel model) => CheckForDeletedComponents();

        public void OnChangeEntity(IEntity entity)
        {
            // Deleted entities are skipped; their watchers are dropped through
            // CheckForDeletedComponents instead.
            if (entity.IsDeleted)
            {
                return;
            }

            switch (entity)
            {
                case IAttributeDictionary attributeDictionary:
                {
                    // The content in attribute dictionary (the serialized external document path) has been changed.
                    IComponentDefinition proxyComponentDefinition = (IComponentDefinition)attributeDictionary.Parent.Parent;
                    // The stored path may have changed; ReloadFileWatcher returns early if the
                    // directory and file name still match the current watcher.
                    ReloadFileWatcher(proxyComponentDefinition);
                    return;
                }
                case IAttributeDictionaries attributeDictionaries:
                {
                    // The attribute dictionary itself has been added to its parent (the proxy component definition).
                    IAttributeDictionary proxyDict = attributeDictionaries["Eltador.Proxy"];
                    if (proxyDict != null)
                    {
                        // The remove-then-add pairing lets this branch run again for the same
                        // dictionary without this path stacking a second registration.
                        proxyDict.RemoveObserver(this);
                        proxyDict.AddObserver(this);
                    }

                    // This runs even when no proxy dictionary was found, leaving ReloadFileWatcher
                    // to decide from the read path whether a watcher should exist.
                    IComponentDefinition proxyComponentDefinition = (IComponentDefinition)attributeDictionaries.Parent;
                    ReloadFileWatcher(proxyComponentDefinition);
                    break;
                }
            }
        }

        public void OnEraseEntity(IEntity entity) {}

        private void CheckForDeletedComponents()
        {
            // ToList copies the deleted keys first, because ReloadFileWatcher removes entries from
            // the dictionary and changing it mid-enumeration would throw.
            foreach (IComponentDefinition componentDefinition in _externalDocumentWatchers.Keys.Where(x => x.IsDeleted)
                                                                                           .ToList())
            {
                // A deleted definition reads no path, so its existing watcher no longer matches
                // and is disposed and removed.
                ReloadFileWatcher(componentDefinition);
            }
        }

        #endregion

        #region Entities Observers

        public void OnElementAdded(IEntities entities, IEntity entity) {}

        /// <summary>
        /// Keeps _definitionsWithoutAttributeDictionary in step with whether a definition currently
        /// has an attribute-dictionaries collection.
        /// </summary>
        public void OnElementModified(IEntities entities, IEntity entity)
        {
            if (entity is not IComponentDefinition definition)
            {
                return;
            }

            if (_definitionsWithoutAttributeDictionary.Contains(definition))
            {
                // When a collection appears, the definition leaves the set and is wired as if it
                // had just been added.
                if (definition.AttributeDictionaries != null)
                {
                    _definitionsWithoutAttributeDictionary.Remove(definition);
                    OnComponentAdded(definition);
                }
            }
            else
            {
                // When the collection is lost, the definition is put back in the set and its
                // watcher is reconciled with whatever path can now be read.
                if (definition.AttributeDictionaries == null)
                {
                    _definitionsWithoutAttributeDictionary.Add(definition);
                    ReloadFileWatcher(definition);
                }
            }
        }

        public void OnElementRemoved(IEntities entities, EntityId entityId) {}

        public void OnEraseEntities(IEntities entities) {}

        #endregion

        private void ReloadFileWatcher(IComponentDefinition proxyComponentDefinition)
        {
            // A deleted definition yields a null path; Path.GetDirectoryName and Path.GetFileName
            // then both return null, which tears down any watcher below and skips creating a new
            // one.
            string path = !proxyComponentDefinition.IsDeleted
                              ? _externalDocumentAttributesSerializer.ReadFrom(proxyComponentDefinition)
                              : null;
            string directory = Path.GetDirectoryName(path);
            string filename = Path.GetFileName(path);

            if (_externalDocumentWatchers.TryGetValue(proxyComponentDefinition, out IFileSystemWatcher proxyFileWatcher))
            {
                // For example, C:\Docs\a.skp gives directory C:\Docs and filename a.skp; a watcher
                // already on those is left alone, while a switch to b.skp changes the Filter and
                // the old watcher is replaced.
                bool updateState = directory != proxyFileWatcher.Path
                                   || filename != proxyFileWatcher.Filter;
                if (!updateState)
                {
                    return;
                }

                _logger.LogDebug(
                    $"Deactivating filesystem watcher for {proxyComponentDefinition} -> {proxyFileWatcher.Path} / {proxyFileWatcher.Filter}");
                proxyFileWatcher.Deactivate();
                proxyFileWatcher.Dispose();
                _externalDocumentWatchers.Remove(proxyComponentDefinition);
            }

            // A path with no directory part or no file name, such as one ending in a separator,
            // leaves the definition unwatched.
            if (string.IsNullOrEmpty(directory) || string.IsNullOrEmpty(filename))
            {
                return;
            }

            _logger.LogDebug(
                $"Activating filesystem watcher for {proxyComponentDefinition} -> {directory} / {filename}");

            // Writes, renames and creation-time changes are all reported, covering both a file
            // edited in place and one replaced under the same name.
            const NotifyFilters watcherFilter = NotifyFilters.FileName
                                                | NotifyFilters.DirectoryName
                                                | NotifyFilters.LastWrite
                                                | NotifyFilters.CreationTime;

            IFileSystemWatcher externalDocumentWatcher =
                _fileSystemProvider.CreateFileSystemWatcher(directory, filename);
            // The watcher is stored before its events are wired and before Activate, so
            // Uninitialize or a later reload can still dispose it if setup stops partway.
            _externalDocumentWatchers[proxyComponentDefinition] = externalDocumentWatcher;

            externalDocumentWatcher.NotifyFilter = watcherFilter;
            // The handler captures this definition, so each watcher refreshes only the definition
            // it belongs to.
            externalDocumentWatcher.Changed += (sender, args) =>
                                                  UpdateProxyComponent(proxyComponentDefinition, args);

            // On macOS, Created also triggers the refresh, so a file recreated at the watched path
            // is picked up.
            if (OperatingSystem.IsMacOS())
            {
                externalDocumentWatcher.Created += (sender, args) =>
                                                      UpdateProxyComponent(proxyComponentDefinition, args);
            }

            externalDocumentWatcher.Error += (sender, args) =>
                                             {
                                                 _logger.LogDebug(
                                                     $"'Error' Event for watched file \"{externalDocumentWatcher.Path}\": {args.GetException()}");
                                             };

            // Deletion is only logged; the watcher stays in place, so a file that reappears at the
            // same path can still raise events.
            externalDocumentWatcher.Deleted += (sender, args) =>
                                               {
                                                   _logger.LogDebug(
                                                       $"'Deleted' Event for watched file: {args.FullPath}");
                                               };

            // Activation comes last, after every handler is attached, so no event reaches a
            // watcher that is missing its handlers.
            externalDocumentWatcher.Activate();
        }

        /// <summary>
        /// Logs the path and asks SketchUp to open that file.
        /// </summary>
        private void ActivateDocument(string documentPath)
        {
            _logger.LogDebug($"Activating document with path: {documentPath}");
            _sketchup.OpenFile(documentPath);
        }
    }
}
