/*
 * Tests the batch rendering view picker and the projection lookup against in-memory embedded data
 * holding two views of one document: Front with a perspective camera and Plan with an orthogonal
 * one. The constructor puts both MemoryStore instances into one embedded data object, so
 * EltadorViewDataManager keeps view data in one store and presets live in the other for
 * VisualSettingsManager. VisualSettingsManager also gets a fresh settings file in the temp folder.
 * SelectorAsync builds a ViewSelectorViewModel over the document and both views and waits for its
 * first load, so each test starts from listed views. A view without a preset follows its camera,
 * and a linked preset's projection mode can make it perspective.
 */
using Eltador.BasicTypes;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.Views;
using Eltador.EltadorSettings;
using Eltador.Renderer;
using Eltador.ViewModels.EltadorViews;
using Eltador.ViewModels.Screenshot;
using Eltador.ViewModels.ViewManagement;

namespace Eltador.Views.Tests;

/// <summary>Batch rendering's view picker: the host's views by document, their markers, and the projection check.</summary>
public class ScreenshotTests
{
    private readonly ICadDocument _document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false });
    private readonly SiteContextTests.MemoryStore _views = new();
    private readonly SiteContextTests.MemoryStore _presets = new();
    private readonly ICadView _front;
    private readonly ICadView _plan;
    private readonly EltadorViewDataManager _viewData;
    private readonly VisualSettingsManager _visualSettings;

    public ScreenshotTests()
    {
        _front = View("Front", new PerspectiveCamera());
        _plan = View("Plan", new OrthogonalCamera());
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["EltadorViews"] = _views, ["VisualSettingPresets"] = _presets });
        var observer = FakeCad.Create<IRendererActiveDocumentObserver>(new() { ["Source"] = _document });
        _viewData = new EltadorViewDataManager(embeddedData);
        _visualSettings = new VisualSettingsManager(embeddedData, observer, new SettingsDataProvider(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")));
    }

    [Fact]
    public async Task ViewsAreListedByDocumentWithTheirMarkers()
    {
        // Only Plan is marked as a favourite; Front gets no view data at all.
        await _viewData.SetViewDataAsync(_plan, new EltadorViewData("Plan", IsFavorite: true));

        var selector = await SelectorAsync();

        var document = Assert.Single(selector.ViewsByDocument);
        Assert.Equal("House", document.Name);
        // Views are expected in the order GetAllViewsAsync returns them.
        Assert.Equal(["Front", "Plan"], document.Views.Select(v => v.Name));
        Assert.True(document.Views[1].IsFavorite);
        Assert.False(document.Views[0].IsFavorite);
        Assert.False(selector.AllSelected);

        document.Views[0].IsSelected = true;
        // After OnChanged, one of the two views being selected leaves the document's IsSelected
        // null, the mixed state.
        document.OnChanged();
        Assert.Null(document.IsSelected);
        // Setting AllSelected selects every view, so the document then reads true.
        selector.AllSelected = true;
        Assert.True(document.IsSelected);
    }

    [Fact]
    public async Task ALinkedPresetDecidesTheProjection()
    {
        var selector = await SelectorAsync();
        var provider = new PerspectiveViewsProvider(_viewData, _visualSettings);
        var plan = selector.Views!.Single(v => v.Name == "Plan");
        plan.IsSelected = true;

        // Plan has no preset yet, so its orthogonal camera makes it non-perspective.
        provider.UpdateViewsProjectionState(selector.Views);
        Assert.False(provider.ViewIsPerspectiveLookup[_plan]);

        var preset = Guid.NewGuid();
        // The preset is stored as JSON with ProjectionMode 1, which the last assert reads back as
        // Perspective.
        await _presets.ExecuteOperationsAsync(_document, [new SetEmbeddedDataOperation(new DataObject(new(preset, "VisualSettingPresets"), "{\"ProjectionMode\": 1}"))]);
        // Linking the preset in Plan's view data is what changes Plan's projection on the next
        // update.
        await _viewData.SetViewDataAsync(_plan, new EltadorViewData("Plan", VisualPreset: new PresetSettingsSource(preset, "Perspective")));
        provider.UpdateViewsProjectionState(selector.Views);

        Assert.True(provider.ViewIsPerspectiveLookup[_plan]);
        Assert.True(_visualSettings.TryGetPresetSettingsById(preset, out var settings) && settings.TryGetValue<Setting.ProjectionMode>(out var mode) && mode.Value == ProjectionModes.Perspective);
    }

    private async Task<ViewSelectorViewModel> SelectorAsync()
    {
        // GetAllViewsAsync returns Front and then Plan, which fixes the order the tests expect.
        var documents = FakeCad.Create<ICadDocuments>(new() { ["GetAllDocuments"] = new[] { _document } });
        var views = FakeCad.Create<ICadViews>(new() { ["GetAllViewsAsync"] = Task.FromResult(new[] { _front, _plan }) });
        var selector = new ViewSelectorViewModel(documents, views, _viewData);
        await selector.ViewUpdateTask;
        return selector;
    }

    /// <summary>
    /// Every view belongs to the one document and returns its camera and a place-and-time sun
    /// position as completed tasks.
    /// </summary>
    private ICadView View(string name, Camera camera) => FakeCad.Create<ICadView>(new()
    {
        ["Name"] = name,
        ["Document"] = _document,
        ["GetCameraAsync"] = Task.FromResult(camera),
        ["GetSunPositionAsync"] = Task.FromResult<SunPosition>(new PlaceAndTimeSunPosition()),
    });
}
