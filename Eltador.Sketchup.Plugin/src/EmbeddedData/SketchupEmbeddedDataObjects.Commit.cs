/*
 * The commit half of the store: after a transaction (and after undo and redo) that touched a
 * dictionary of this store, the model's dictionaries are read again, new ones are observed, and
 * the differences to the cache are reported.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.EmbeddedData;

public partial class SketchupEmbeddedDataObjects
{
    public void OnTransactionCommit(IModel model)
    {
        var document = _documents.GetDocument(model);
        _dataLock.EnterWriteLock();
        try
        {
            var documentData = _documentData[document];
            var attributeDictionaries = GetAllAttributeDictionaries(model);
            // A dictionary created in this transaction has no observer yet, so its appearance
            // counts as a change too.
            var newDictionaries = attributeDictionaries.Where(x => !documentData.ObservedDictionaries.Contains(x)).ToArray();
            if (!documentData.IsAttributeModified && newDictionaries.Length == 0)
            {
                return;
            }

            documentData.IsAttributeModified = false;
            ObserveAttributeDictionaries(model, newDictionaries);
            documentData.ObservedDictionaries.UnionWith(newDictionaries);
            UpdateAllData(document, ReadAllData(attributeDictionaries));
        }
        finally
        {
            _dataLock.ExitWriteLock();
        }
    }
}
