/*
 * Tests SiteContextController and SiteContextPanelViewModel without UI, over an in-memory store of
 * embedded data objects. The fields use FakeCad to build three things: an open, accessible
 * document named House, embedded data whose SiteContextData is a MemoryStore, and an
 * active-document observer pointing at that document. Every controller in a test therefore writes
 * to and reads from the same store. Imports use SiteDataStandIn and a document access that is
 * ready at once. SiteContextViewsTests also uses MemoryStore, with AsTheCad set.
 */
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.GeoServices.StandIn;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.SiteContext;
using Eltador.ViewModels.SiteContext;

namespace Eltador.Views.Tests;

/// <summary>The site context: importing a place's map data into the document, hiding its elements and removing it.</summary>
public class SiteContextTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own document and store.
    /// </summary>
    private readonly ICadDocument _document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true });
    private readonly MemoryStore _store = new();
    private readonly ICadEmbeddedData _embeddedData;
    private readonly IRendererActiveDocumentObserver _observer;

    public SiteContextTests()
    {
        _embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["SiteContextData"] = _store });
        _observer = FakeCad.Create<IRendererActiveDocumentObserver>(new() { ["Source"] = _document, ["IsSourceAccessible"] = true });
    }

    [Fact]
    public async Task ImportStoresTheAreaInTheDocumentAndHiddenElementsStayHidden()
    {
        var controller = new SiteContextController(new SiteDataStandIn(), _embeddedData, _observer);
        // AreaSize 300 around the centre. The footprint check below expects every point within
        // 150, half the size, of the origin on both axes.
        var parameters = new SiteContextImportParameters { CurrentGeoLocation = new GeoLocation(48.2082m, 16.3738m), AreaCenter = new GeoLocation(48.2082m, 16.3738m), AreaSize = 300 };

        await controller.ImportAsync(parameters, new ProgressInfo(), Access(), CancellationToken.None);

        var panel = new SiteContextPanelViewModel(controller);
        Assert.NotEmpty(panel.Buildings);
        Assert.Contains(panel.Streets, s => s.DisplayName == "Graben");
        Assert.NotNull(panel.Terrain);
        Assert.All(panel.Buildings, b => Assert.All(b.Item.Building.Footprint, p => Assert.True(Math.Abs(p.X) <= 150 && Math.Abs(p.Y) <= 150)));
        // A freshly imported panel has no visibility changes to save.
        Assert.False(panel.HasUnsavedVisibilityChanges);

        panel.Buildings[0].IsSelected = true;
        panel.Streets[0].IsSelected = true;
        // Hiding stays pending until SaveVisibilityAsync writes it to the store.
        panel.HideSelectedElements();
        Assert.True(panel.HasUnsavedVisibilityChanges);
        await panel.SaveVisibilityAsync();
        Assert.False(panel.HasUnsavedVisibilityChanges);

        // Another session over the same document reads the stored site context back.
        var reopened = new SiteContextPanelViewModel(new SiteContextController(new SiteDataStandIn(), _embeddedData, _observer));
        Assert.Equal(panel.Buildings.Count, reopened.Buildings.Count);
        // The hidden building is matched by Id, because the reopened panel builds new item
        // objects.
        Assert.True(reopened.Buildings.Single(b => b.Item.Id == panel.Buildings[0].Item.Id).IsHidden);
        Assert.True(reopened.AnyHiddenItems());
        reopened.ResetVisibility();
        Assert.False(reopened.AnyHiddenItems());
    }

    [Fact]
    public async Task RemovingTheSiteContextEmptiesThePanel()
    {
        var controller = new SiteContextController(new SiteDataStandIn(), _embeddedData, _observer);
        var vienna = new GeoLocation(48.2082m, 16.3738m);
        // No AreaSize is given, so the parameters' default applies.
        await controller.ImportAsync(new SiteContextImportParameters { CurrentGeoLocation = vienna, AreaCenter = vienna }, new ProgressInfo(), Access(), CancellationToken.None);
        var panel = new SiteContextPanelViewModel(controller);
        Assert.True(panel.AnySiteContextElementVisualized);

        await panel.RemoveSiteContextAsync();

        Assert.Empty(panel.Buildings);
        // The store must hold nothing for the document, not just the panel.
        Assert.Empty(_store.GetAllStoredData(_document));
    }

    /// <summary>
    /// A document access for the shared document whose accessibility wait has already completed.
    /// </summary>
    private IDocumentAccess Access() => FakeCad.Create<IDocumentAccess>(new() { ["Document"] = _document, ["WaitForAccessibilityAsync"] = Task.CompletedTask });

    /// <summary>A document's embedded data objects, kept in memory.</summary>
    internal sealed class MemoryStore : ICadEmbeddedDataObjects
    {
        /// <summary>
        /// Keyed by document and identifier, so one identifier in two documents makes two entries.
        /// A set replaces the earlier object under the same key.
        /// </summary>
        private readonly Dictionary<(ICadDocument, DataObjectIdentifier), DataObject> _objects = new();

        public event EventHandler<DataObjectsModifiedEventArgs>? DataObjectsModified;

        public DataObject[] GetAllStoredData(ICadDocument document) => _objects.Where(o => o.Key.Item1 == document).Select(o => o.Value).ToArray();

        public DataObject? GetStoredData(ICadDocument document, DataObjectIdentifier identifier) => _objects.GetValueOrDefault((document, identifier));

        /// <summary>Runs the operations and raises their changes on a thread of its own, as the CAD does.</summary>
        public bool AsTheCad { get; init; }

        /// <summary>
        /// With AsTheCad the work runs through Task.Run, and the event is raised from that thread.
        /// Otherwise it runs synchronously and returns a completed task.
        /// </summary>
        public Task ExecuteOperationsAsync(ICadDocument document, CadEmbeddedDataOperation[] operations) =>
            AsTheCad ? Task.Run(() => Execute(document, operations)) : Execute(document, operations);

        private Task Execute(ICadDocument document, CadEmbeddedDataOperation[] operations)
        {
            foreach (var operation in operations)
            {
                // Any operation that is not a set removes its Identifier. Removing an absent key
                // does nothing.
                if (operation is SetEmbeddedDataOperation set)
                {
                    _objects[(document, set.Identifier)] = set.DataObject;
                }
                else
                {
                    _objects.Remove((document, operation.Identifier));
                }
            }
            // DataObjectsModified is raised only in AsTheCad mode, once per call. It lists the set
            // objects as Modified and the delete operations' identifiers as Deleted.
            if (AsTheCad)
            {
                DataObjectsModified?.Invoke(this, new DataObjectsModifiedEventArgs
                {
                    Document = document,
                    Modified = operations.OfType<SetEmbeddedDataOperation>().Select(o => o.DataObject).ToArray(),
                    Deleted = operations.OfType<DeleteEmbeddedDataOperation>().Select(o => o.Identifier).ToArray(),
                });
            }
            return Task.CompletedTask;
        }
    }
}
