/*
 * Declares per-document stores of text data objects, one store for each kind of data kept inside a
 * CAD document. Each store reads stored objects by document or identifier, applies batches of set
 * and delete operations asynchronously, and reports created, modified and deleted objects through
 * its event.
 */
using Eltador.Cad.Documents;

namespace Eltador.Cad.EmbeddedData;

public interface ICadEmbeddedData
{
    ICadEmbeddedDataObjects EltadorViews { get; }
    ICadEmbeddedDataObjects VisualSettingPresets { get; }
    ICadEmbeddedDataObjects CollaborationIssues { get; }
    ICadEmbeddedDataObjects SiteContextConfiguration { get; }
    ICadEmbeddedDataObjects SiteContextData { get; }
    ICadEmbeddedDataObjects BuildingPerformance { get; }
    ICadEmbeddedDataObjects RoomDetection { get; }
    ICadEmbeddedDataObjects LightPresets { get; }
}

public interface ICadEmbeddedDataObjects
{
    DataObject[] GetAllStoredData(ICadDocument document);
    DataObject? GetStoredData(ICadDocument document, DataObjectIdentifier identifier);
    Task ExecuteOperationsAsync(ICadDocument document, CadEmbeddedDataOperation[] operations);
    event EventHandler<DataObjectsModifiedEventArgs>? DataObjectsModified;
}
