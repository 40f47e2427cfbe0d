/*
 * Checks that a page captures the camera, layer visibility and entity visibility when it is added,
 * and that Apply restores only what the page is set to use. Each test changes the model after
 * AddPage and then applies the page to see what comes back.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

public class PageTests
{
    [Fact]
    public void ApplyingAPageRestoresItsCameraAndVisibility() => Host.Run((_, model) =>
    {
        model.Entities.ClearAndAddFaces([dvec3.Zero, dvec3.UnitX, dvec3.UnitY], [0, 1, 2]);
        var view = model.ActiveView;
        view.Camera.Set(new dvec3(100, 0, 0), -dvec3.UnitX, dvec3.UnitZ);
        Host.Eval("Sketchup.active_model.layers.add('Trees').visible = false");
        // The page records the camera and the hidden Trees layer as they are at this point.
        var page = model.Pages.AddPage("Front");

        view.Camera.Set(new dvec3(0, 0, 50), -dvec3.UnitZ, dvec3.UnitY);
        // Reverses the recorded state: Trees is shown and every entity is hidden.
        Host.Eval("m = Sketchup.active_model; m.layers['Trees'].visible = true; m.entities.each { |e| e.hidden = true }");
        page.Apply();

        Assert.Equal(new dvec3(100, 0, 0), view.Camera.Eye);
        Assert.Equal(-dvec3.UnitX, view.Camera.Direction);
        Assert.Equal("Trees", page.GetHiddenLayers().Single().Name);
        Assert.False(model.Layers.GetAllLayers().Single(l => l.Name == "Trees").IsVisible);
        // Entity hiding is part of what Apply restores.
        Assert.All(model.Entities.ToArray().OfType<IDrawingElement>(), e => Assert.True(e.IsVisible));
    });

    [Fact]
    public void APageUsesOnlyTheSettingsItIsMarkedFor() => Host.Run((_, model) =>
    {
        var view = model.ActiveView;
        view.Camera.Set(new dvec3(100, 0, 0), -dvec3.UnitX, dvec3.UnitZ);
        var page = model.Pages.AddPage("Plan");
        // With the camera not in use, Apply must leave the camera where it is.
        page.UseCamera = false;
        // Shadows are turned on after AddPage, so the page still holds shadows off.
        model.ShadowInfo!.DisplayShadows = true;

        view.Camera.Set(new dvec3(0, 0, 50), -dvec3.UnitZ, dvec3.UnitY);
        page.Apply();

        Assert.Equal(new dvec3(0, 0, 50), view.Camera.Eye);
        // The page's shadow settings (no shadows) are copied back, the computed sun direction is skipped.
        Assert.False(model.ShadowInfo.DisplayShadows);
    });

    [Fact]
    public void PagesAreAddedSelectedAndErased() => Host.Run((_, model) =>
    {
        var first = model.Pages.AddPage("One");
        var second = model.Pages.AddPage("Two");

        model.Pages.SelectedPage = first;
        Assert.Equal(first, model.Pages.SelectedPage);
        Assert.True(model.Pages.ErasePage(second));
        Assert.Equal(["One"], model.Pages.ToArray().Select(p => p.Name));
        // The page collection's parent is the model itself.
        Assert.Equal(model, model.Pages.Parent);
    });
}
