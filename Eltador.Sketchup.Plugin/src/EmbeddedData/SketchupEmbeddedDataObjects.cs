/*
 * Keeps an in-memory copy of one kind of embedded data for each open document and writes changes
 * back into the model's attribute dictionaries. When a document opens, every dictionary whose name
 * is the configured name, or starts with that name plus '*', is read into a cache keyed by GUID
 * and scope. The store then observes the model and those dictionaries. Reads are served from the
 * cache under a read lock, while writes go through the dispatcher as one named model operation.
 * Entity change and erase callbacks only raise a per-document modified flag. UpdateAllData
 * compares a fresh read with the cache and reports what was created, modified and deleted.
 */
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.EmbeddedData;

public partial class SketchupEmbeddedDataObjects : ICadEmbeddedDataObjects, IModelObserver, IEntityObserver
{
    /// <summary>
    /// Char used to separate dictionary name and scope in a concatenation:
    /// <c>dictionary_name*scope</c>
    /// </summary>
    internal const char ScopeSeparator = '*';

    private readonly string _dictionaryName;
    private readonly ICadDispatcher _dispatcher;
    private readonly ISketchupDocuments _documents;
    private readonly ISynchronizedEventQueue _eventQueue;
    private readonly ILogger _logger;
    /// <summary>
    /// Guards _documentData and the flags and caches inside it. Observer callbacks take the write
    /// lock and the public getters take the read lock.
    /// </summary>
    private readonly ReaderWriterLockSlim _dataLock = new();

    /// <summary>
    /// Holds one entry per open document, added on opening and removed on closing. A document
    /// without an entry is treated as closed.
    /// </summary>
    private readonly Dictionary<ICadDocument, PerDocumentData> _documentData = new();

    public SketchupEmbeddedDataObjects(
        EmbeddedDataObjectConfiguration configuration,
        ICadDispatcher dispatcher,
        ISketchupDocuments documents,
        ISynchronizedEventQueue eventQueue,
        ILogger logger)
    {
        _dictionaryName = configuration.DictionaryName;
        _dispatcher = dispatcher;

        _documents = documents;
        _eventQueue = eventQueue;
        _logger = logger;

        // Because the store subscribes here, only documents opened after it exists get an entry.
        // Any others fail in GetVerifiedData.
        documents.DocumentOpening += OnDocumentOpening!;
        documents.DocumentClosing += OnDocumentClosing!;
    }

    private void OnDocumentOpening(object sender, DocumentOpenedEventArgs e)
    {
        var document = (SketchupDocument)e.Document;
        var model = document.Model;

        // The model observer is added before the dictionaries are read.
        // ObserveAttributeDictionaries later moves it behind the dictionary observers when any
        // exist.
        model.AddObserver(this);

        var attributeDictionaries = GetAllAttributeDictionaries(model);
        var data = ReadAllData(attributeDictionaries);
        ObserveAttributeDictionaries(model, attributeDictionaries);

        var documentData = new PerDocumentData
        {
            ObservedDictionaries = new HashSet<IAttributeDictionary>(attributeDictionaries),
            IsAttributeModified = false,
            CachedData = data,
        };

        // Reading the model happens outside the lock and only this insertion is locked. The
        // indexer replaces any earlier entry for the same document.
        _dataLock.EnterWriteLock();
        try
        {
            _documentData[document] = documentData;
        }
        finally
        {
            _dataLock.ExitWriteLock();
        }
    }

    private void OnDocumentClosing(object sender, DocumentClosedEventArgs e)
    {
        _dataLock.EnterWriteLock();
        try
        {
            // After the entry is removed, later reads for this document throw
            // DocumentClosedException.
            _documentData.Remove(e.Document);
        }
        finally
        {
            _dataLock.ExitWriteLock();
        }
    }

    public DataObject[] GetAllStoredData(ICadDocument document)
    {
        _dataLock.EnterReadLock();
        try
        {
            var data = GetVerifiedData(document);

            // Returns a snapshot. The cache is replaced as a whole on update, so the array keeps
            // the values seen at call time.
            return data.CachedData.Select(x => new DataObject(x.Key, x.Value)).ToArray();
        }
        finally
        {
            _dataLock.ExitReadLock();
        }
    }

    public DataObject? GetStoredData(ICadDocument document, DataObjectIdentifier identifier)
    {
        _dataLock.EnterReadLock();
        try
        {
            var data = GetVerifiedData(document);

            // Returns null, not an exception, when the document is open but holds no item with
            // this identifier.
            return data.CachedData.TryGetValue(identifier, out var stringifiedData)
                ? new DataObject(identifier, stringifiedData)
                : null;
        }
        finally
        {
            _dataLock.ExitReadLock();
        }
    }

    public Task ExecuteOperationsAsync(ICadDocument document, CadEmbeddedDataOperation[] operations)
    {
        // The work runs through the dispatcher and is flushed with the event queue. The model is
        // checked inside the callback, so access is verified where the model is actually touched.
        return _dispatcher.InvokeAndFlushAsync(_eventQueue, () =>
        {
            var model = GetVerifiedModel(document);

            // Wrapping the writes in one operation makes the whole batch a single undo step under
            // the localized name.
            model.RunOperation(Localization.SketchUp.EmbeddedData_EditUndoStep_Name, () =>
            {
                ExecuteOperations(model, operations);
            });
        }, DispatchSource.ExposedApi);
    }

    private void ExecuteOperations(IModel model, CadEmbeddedDataOperation[] operations)
    {
        // The current state is read from the model rather than from the cache, so operations are
        // resolved against what the dictionaries hold right now.
        var attributeDictionaries = GetAllAttributeDictionaries(model);
        var existingDataObjects = ReadAllData(attributeDictionaries);

        // The switch below handles only set and delete results; any other operation type is
        // skipped without error.
        var effectiveOperations = CadEmbeddedDataOperationsUtils
            .GetEffectiveOperations(existingDataObjects.Keys.ToArray(), operations);

        foreach (var operation in effectiveOperations)
        {
            switch (operation)
            {
                case SetEmbeddedDataOperation setOperation:
                {
                    var value = setOperation.DataObject;
                    // Creates the scope dictionary on the first write. The key is the GUID's
                    // default text form, which Guid.Parse reads back in ReadAllData. For example,
                    // scope 'a' for light presets writes to 'Eltador.LightPresets*a'.
                    var attributeDictionary = GetAttributeDictionary(model, value.Identifier.Scope, create: true);
                    attributeDictionary[value.Identifier.Id.ToString()] = value.Data;
                    break;
                }
                case DeleteEmbeddedDataOperation deleteOperation:
                {
                    var identifier = deleteOperation.Identifier;
                    // Deleting never creates a dictionary. If the scope has no dictionary, there
                    // is nothing to remove and the step does nothing.
                    var attributeDictionary = GetAttributeDictionary(model, identifier.Scope, create: false);
                    attributeDictionary?.DeleteKey(identifier.Id.ToString());
                    break;
                }
            }
        }
    }

    public event EventHandler<DataObjectsModifiedEventArgs>? DataObjectsModified;

    private IAttributeDictionary[] GetAllAttributeDictionaries(IModel model)
    {
        var attributeDictionaries = model.AttributeDictionaries;
        // Requiring the name plus '*' as the prefix keeps a dictionary such as
        // 'Eltador.LightPresetsX' out. A model with no dictionaries yields an empty array.
        return attributeDictionaries?.Where(dictionary => dictionary.Name == _dictionaryName ||
                    dictionary.Name.StartsWith($"{_dictionaryName}{ScopeSeparator}"))
                .ToArray()
                ?? [];
    }

    private Dictionary<DataObjectIdentifier, string> ReadAllData(IAttributeDictionary[] attributeDictionaries)
    {
        var result = new Dictionary<DataObjectIdentifier, string>();

        foreach (var dictionary in attributeDictionaries)
        {
            var scope = GetScope(dictionary);
            foreach (var key in dictionary.GetKeys())
            {
                // Every key must be a GUID string or Guid.Parse throws, and a repeated identifier
                // makes Add throw, so one malformed entry stops the whole read.
                result.Add(new DataObjectIdentifier(Guid.Parse(key), scope), dictionary[key]);
            }
        }

        return result;
    }

    private void ObserveAttributeDictionaries(IModel model, IAttributeDictionary[] attributeDictionaries)
    {
        // With nothing to observe, the model observer is left where it is.
        if (attributeDictionaries.Length == 0)
        {
            return;
        }

        foreach (var dictionary in attributeDictionaries)
        {
            ((IEntity)dictionary).AddObserver((IEntityObserver)this);
        }

        // This runs after the entity observers are attached, so the model observer is called after
        // them.
        MoveModelObserverToTheEnd(model);
    }

    private string GetScope(IAttributeDictionary dictionary)
    {
        // For example, with base name 'Eltador.RoomDetection', 'Eltador.RoomDetection*floor2'
        // gives scope 'floor2' by skipping the name and the '*'. The bare name gives the empty
        // scope.
        return dictionary.Name == _dictionaryName
            ? string.Empty
            : dictionary.Name.Substring(_dictionaryName.Length + 1);
    }

    private IAttributeDictionary? GetAttributeDictionary(IModel model, string scope, bool create)
    {
        // Works as the inverse of GetScope: the empty scope maps to the bare name, and any other
        // scope maps to name, then '*', then the scope.
        var finalDictionaryName = scope == string.Empty ? _dictionaryName : $"{_dictionaryName}{ScopeSeparator}{scope}";
        return model.AttributeDictionary(finalDictionaryName, create);
    }

    private void UpdateAllData(ICadDocument document, Dictionary<DataObjectIdentifier, string> data)
    {
        // Uses the indexer, so a document without an entry throws KeyNotFoundException. This
        // method takes no lock itself.
        var documentData = _documentData[document];

        var oldData = documentData.CachedData;

        // For example, cache {A:'1', B:'2'} and new data {A:'1', B:'3', C:'4'} give C created, B
        // modified and nothing deleted. A is left out because its value is unchanged.
        var objectsCreated = data
            .Where(x => !oldData.ContainsKey(x.Key))
            .Select(x => new DataObject(x.Key, x.Value))
            .ToArray();

        var objectsModified = data
            .Where(x => oldData.TryGetValue(x.Key, out var modifiedData) && modifiedData != x.Value)
            .Select(x => new DataObject(x.Key, x.Value))
            .ToArray();

        var objectsDeleted = oldData.Where(x => !data.ContainsKey(x.Key))
            .Select(x => x.Key)
            .ToArray();

        // The cache is replaced before the event is raised, so handlers that read back through
        // GetStoredData see the new values.
        documentData.CachedData = data;
        CadEmbeddedDataOperationsUtils.InvokeDataObjectsModified(
            document,
            objectsCreated,
            objectsModified,
            objectsDeleted,
            _eventQueue,
            DataObjectsModified,
            this);
    }

    public void OnActivePathChanged(IModel model)
    {
    }

    public void OnPreSaveModel(IModel model)
    {
    }

    public void OnPostSaveModel(IModel model)
    {
    }

    public void OnTransactionAbort(IModel model)
    {
        // Transaction abort may be caused by SketchUp operations so we will not forward this event to CadApi.
        // It could also happen that transaction abort and transaction commit follow each other,
        // so "reset" the dictionary modified flag

        _dataLock.EnterWriteLock();
        try
        {
            // The document is found from the model, so only that document's flag is cleared.
            var document = _documents.GetDocument(model);
            _documentData[document].IsAttributeModified = false;
        }
        finally
        {
            _dataLock.ExitWriteLock();
        }
    }

    /// <summary>
    /// Relying on observing only root model may cause that observers attached on deeper elements
    /// get called BEFORE the model's observer.
    /// </summary>
    private void MoveModelObserverToTheEnd(IModel model)
    {
        // Re-attaching the observer makes caller attempt to call it AFTER
        // all possible deep (child) observers.
        model.RemoveObserver(this);
        model.AddObserver(this);
    }

    public void OnTransactionEmpty(IModel model)
    {
    }

    public void OnTransactionRedo(IModel model)
    {
        // Undo and redo are handled exactly as a commit.
        OnTransactionCommit(model);
    }

    public void OnTransactionStart(IModel model)
    {
    }

    public void OnTransactionUndo(IModel model)
    {
        OnTransactionCommit(model);
    }

    public void OnChangeEntity(IEntity entity)
    {
        _dataLock.EnterWriteLock();
        try
        {
            var document = _documents.GetDocument(entity.Model);
            // Only the flag is set here; the data itself is not read again in this callback.
            _documentData[document].IsAttributeModified = true;
        }
        finally
        {
            _dataLock.ExitWriteLock();
        }
    }

    public void OnEraseEntity(IEntity entity)
    {
        // It's not guaranteed we get a call of OnEraseEntity with the AttributeDictionary itself
        _dataLock.EnterWriteLock();
        try
        {
            // Every open document is flagged, so the document that owned the erased entity is
            // always among them.
            foreach (var data in _documentData.Values)
            {
                data.IsAttributeModified = true;
            }
        }
        finally
        {
            _dataLock.ExitWriteLock();
        }
    }

    private PerDocumentData GetVerifiedData(ICadDocument document)
    {
        var sketchupDocument = (SketchupDocument)document;
        // Two checks run here: a document that is already closed, and one this store has no entry
        // for. Both throw DocumentClosedException. The cast throws for any document that is not a
        // SketchupDocument.
        if (sketchupDocument.IsClosed)
        {
            throw new DocumentClosedException(sketchupDocument);
        }
        if (!_documentData.TryGetValue(document, out var data))
        {
            throw new DocumentClosedException(sketchupDocument);
        }

        return data;
    }

    private IModel GetVerifiedModel(ICadDocument document)
    {
        var sketchupDocument = (SketchupDocument)document;
        // The write path uses this instead of GetVerifiedData, so writes depend on VerifyAccess
        // and not on the cached entry.
        sketchupDocument.VerifyAccess();
        return sketchupDocument.Model;
    }

    private class PerDocumentData
    {
        /// <summary>
        /// The dictionaries that had this store as entity observer when the document opened.
        /// </summary>
        public HashSet<IAttributeDictionary> ObservedDictionaries { get; set; }

        /// <summary>
        /// Set to true by the entity change and erase callbacks and cleared when a transaction
        /// aborts.
        /// </summary>
        public bool IsAttributeModified { get; set; }

        /// <summary>
        /// Last set of data delivered via <see cref="ICadEmbeddedDataObjects.DataObjectsModified"/>.
        /// Used to compute which values are new, modified or deleted.
        /// </summary>
        public Dictionary<DataObjectIdentifier, string> CachedData { get; set; }
    }
}
