using Eltador.Cad.Documents;
using Eltador.Threading;

namespace Eltador.Cad.EmbeddedData;

/// <summary>One stored object: its id within the store's scope.</summary>
public readonly record struct DataObjectIdentifier(Guid Id, string Scope);

public record DataObject(DataObjectIdentifier Identifier, string Data);

public abstract record CadEmbeddedDataOperation(DataObjectIdentifier Identifier);

public record SetEmbeddedDataOperation(DataObject DataObject) : CadEmbeddedDataOperation(DataObject.Identifier);

public record DeleteEmbeddedDataOperation(DataObjectIdentifier Identifier) : CadEmbeddedDataOperation(Identifier);

public class DataObjectsModifiedEventArgs : EventArgs
{
    public ICadDocument Document { get; init; } = null!;
    public DataObject[] Created { get; init; } = [];
    public DataObject[] Modified { get; init; } = [];
    public DataObjectIdentifier[] Deleted { get; init; } = [];
}

public static class CadEmbeddedDataOperationsUtils
{
    /// <summary>
    /// The operations that change something, in their order: the last operation on an object wins,
    /// and deleting an object that is not stored is left out.
    /// </summary>
    public static CadEmbeddedDataOperation[] GetEffectiveOperations(DataObjectIdentifier[] existing, CadEmbeddedDataOperation[] operations)
    {
        var last = new Dictionary<DataObjectIdentifier, CadEmbeddedDataOperation>();
        foreach (var operation in operations)
        {
            last.Remove(operation.Identifier);
            last[operation.Identifier] = operation;
        }
        var stored = existing.ToHashSet();
        return last.Values.Where(operation => operation is not DeleteEmbeddedDataOperation || stored.Contains(operation.Identifier)).ToArray();
    }

    /// <summary>Raises the event through the queue when anything was created, modified or deleted.</summary>
    public static void InvokeDataObjectsModified(ICadDocument document, DataObject[] created, DataObject[] modified, DataObjectIdentifier[] deleted,
        ISynchronizedEventQueue eventQueue, EventHandler<DataObjectsModifiedEventArgs>? handler, object sender)
    {
        if (created.Length == 0 && modified.Length == 0 && deleted.Length == 0)
        {
            return;
        }
        eventQueue.Invoke(handler, sender, new DataObjectsModifiedEventArgs { Document = document, Created = created, Modified = modified, Deleted = deleted });
    }
}
