/*
 * Checks the BIM panel view model against a fake CAD. One test feeds three elements through a fake
 * live session and checks grouping by category, search, the selected element's details and leaving
 * the detail. The other uses a CAD whose configuration reports no BIM support and expects the
 * notice in place of elements.
 */
using Eltador.Cad;
using Eltador.Cad.Bim;
using Eltador.Cad.Remote;
using Eltador.Cad.RenderingSync;
using Eltador.Core;
using Eltador.Core.Logging;
using Eltador.ViewModels.Bim;

namespace Eltador.Views.Tests;

/// <summary>The BIM mode's panel: the element tree of the rendered document, its search and the detail page.</summary>
public class BimTests
{
    [Fact]
    public async Task TheElementTreeIsSearchedAndASelectedElementShowsItsPropertiesByGroup()
    {
        // The session returns one door with two properties in two groups, and two walls with none.
        var session = FakeCad.Create<ICadRenderingSession>(new()
        {
            ["GetAllBimElementsAsync"] = Task.FromResult<IBimElement[]>([
                new Element("Door 1", "Doors", [new("Dimensions", "Width", "0.9", "m"), new("Identity", "Mark", "D1")]),
                new Element("Wall A", "Walls", []),
                new Element("Wall B", "Walls", []),
            ]),
        });
        var sync = FakeCad.Create<ICadRenderingSync>(new() { ["ExportAndStartLiveSyncAsync"] = Task.FromResult(session) });
        // The consumer is connected and the start request raised before the panel loads, so
        // LoadElementsAsync reads from this session.
        var cad = Cad(bimSupported: true, sync);
        var consumer = new RemoteCadConsumer([FakeCad.Create<ILiveViewport>()], new EmptyLogger());
        consumer.Connect(cad);
        FakeCad.Raise(sync, nameof(ICadRenderingSync.StartRendererRequested));
        var panel = new BimPanelViewModel(cad, consumer);
        await panel.LoadElementsAsync();

        // Elements are grouped by category, and the groups come out as Doors then Walls.
        Assert.Equal(["Doors", "Walls"], panel.GeometryList.Elements.Select(g => g.Name));
        // The lower-case search still finds "Wall B", and leaves only the Walls group with a
        // single child.
        panel.GeometryList.SearchText = "wall b";
        Assert.Equal("Wall B", Assert.Single(Assert.Single(panel.GeometryList.Elements).Children).Name);

        panel.GeometryList.SearchText = null;
        // Clearing the search restores both groups; selecting the door opens its detail.
        panel.GeometryList.SelectedBimElement = panel.GeometryList.Elements[0].Children[0];
        Assert.Equal("Door 1", panel.ElementDetail!.ElementName);
        // Properties are grouped by their first value, in the order Dimensions then Identity.
        Assert.Equal(["Dimensions", "Identity"], panel.ElementDetail.BimGroups.Select(g => g.Name));
        Assert.Equal(("Width", "0.9", "m"), (panel.ElementDetail.BimGroups[0].Properties[0].Name, panel.ElementDetail.BimGroups[0].Properties[0].DisplayValue, panel.ElementDetail.BimGroups[0].Properties[0].Unit));

        // Leaving the detail clears both the detail page and the tree's selection.
        panel.ElementDetail.ExitElementDetail();
        Assert.Null(panel.ElementDetail);
        Assert.Null(panel.GeometryList.SelectedBimElement);
    }

    [Fact]
    public async Task AHostWithoutBimShowsTheNoticeInsteadOfElements()
    {
        // No consumer is passed here. With BIM unsupported, loading leaves the list empty, hides
        // the search and shows the notice.
        var panel = new BimPanelViewModel(Cad(bimSupported: false));
        await panel.LoadElementsAsync();

        Assert.Empty(panel.GeometryList.Elements);
        Assert.False(panel.GeometryList.IsSearchVisible);
        Assert.Equal(Localization.Bim.Bim_NoInfo_Body, panel.GeometryList.InfoText);
    }

    /// <summary>
    /// Builds the fake CAD from a configuration with the given BIM flag; RenderingSync is null
    /// unless a sync is given.
    /// </summary>
    private static ICad Cad(bool bimSupported, ICadRenderingSync? sync = null) => FakeCad.Create<ICad>(new()
    {
        ["Configuration"] = FakeCad.Create<ICadConfiguration>(new() { ["IsBimSupported"] = bimSupported }),
        ["RenderingSync"] = sync,
    });

    private record Element(string Name, string Category, IReadOnlyList<BimPropertyValue> Properties) : IBimElement;
}
