using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

public class ModelSettingsTests
{
    [Fact]
    public void LayersAndTheirFoldersAreRead() => Host.Run((_, model) =>
    {
        // Builds a folder named Outside that holds the layer Trees and a hidden subfolder named
        // Far.
        Host.Eval("l = Sketchup.active_model.layers; f = l.add_folder('Outside'); l.add('Trees').folder = f; " +
                  "f.add_folder('Far').visible = false");

        var layers = model.Layers.GetAllLayers();
        // Layer 0 comes first in the list and Trees second.
        Assert.Equal([true, false], layers.Select(l => l.IsLayerZero));
        var folder = layers[1].Folder!;
        Assert.Equal([layers[1]], folder.GetLayers());
        Assert.False(folder.GetFolders().Single().IsVisible);
        // The subfolder's parent is Outside, while Outside sits at the top and has no parent
        // folder.
        Assert.Equal(folder, folder.GetFolders().Single().GetFolder());
        Assert.Null(folder.GetFolder());
    });

    [Fact]
    public void ShadowSettingsAreReadWrittenAndObserved() => Host.Run((_, model) =>
    {
        var changes = new List<ShadowInfoChangeType>();
        var shadow = model.ShadowInfo!;
        // The observer records each change type in the order it arrives.
        shadow.AddObserver(new ShadowEvents(changes));

        // Set from C#, this change is reported as SunDirection.
        shadow.ShadowTime = new DateTime(2025, 12, 21, 12, 0, 0);
        // Set from Ruby, this change is reported as Lat, so notifications reach the observer
        // whichever side makes the change.
        Host.Eval("Sketchup.active_model.shadow_info['Latitude'] = 48.0");

        Assert.Equal(new DateTime(2025, 12, 21, 12, 0, 0), shadow.ShadowTime);
        Assert.Equal(48.0, shadow.Latitude);
        Assert.True(model.IsGeoreferenced);
        // Winter noon at 48° north: the sun is low in the south.
        Assert.InRange(shadow.SunDirection.z, 0.2, 0.4);
        Assert.True(shadow.SunDirection.y < 0);
        Assert.Equal([ShadowInfoChangeType.SunDirection, ShadowInfoChangeType.Lat], changes);
    });

    [Fact]
    public void TheCurrentEnvironmentIsReadAndWritten() => Host.Run((_, model) =>
    {
        // A new model starts with no current environment.
        Assert.Null(model.Environments.Current);
        Host.Eval("e = Sketchup.active_model.environments; e.current = e.add('Sky')");

        var environment = model.Environments.Current;
        environment.LinkedSun = true;
        environment.Rotation = 90;
        environment.LinkedSunPosition = new dvec3(1, 2, 3);

        Assert.True(model.Environments.Current.LinkedSun);
        Assert.Equal(90, model.Environments.Current.Rotation);
        Assert.Equal(new dvec3(1, 2, 3), model.Environments.Current.LinkedSunPosition);
        // A page added at this point takes the current environment.
        Assert.Equal(environment, model.Pages.AddPage("Sky").Environment);
    });

    /// <summary>
    /// Appends each reported change type to the list passed to the constructor.
    /// </summary>
    private sealed class ShadowEvents(List<ShadowInfoChangeType> changes) : IShadowInfoObserver
    {
        public void OnShadowInfoChanged(IShadowInfo shadowInfo, ShadowInfoChangeType type) => changes.Add(type);
    }

    [Fact]
    public void SelectionSetSelectsExactlyOneEntity() => Host.Run((_, model) =>
    {
        var definition = model.CreateDefinition("Chair");
        var first = model.Entities.AddInstance(definition, dmat4.Identity);
        var second = model.Entities.AddInstance(definition, dmat4.Translate(dvec3.UnitX));

        // Set replaces the selection rather than adding to it, so the second call leaves only the
        // second instance selected.
        model.Selection.Set(first);
        model.Selection.Set(second);

        Assert.Equal([second], model.Selection.ToArray());
        Assert.True(model.Selection.IsSingleObject);
        Assert.Equal(second, model.Selection.First);
    });

    [Fact]
    public void SectionPlanesAreCapturedAndRestored() => Host.Run((_, model) =>
    {
        // The array gives the coefficients a, b, c, d of the plane ax + by + cz + d = 0, which
        // here is the plane z = 5.
        Host.Eval("e = Sketchup.active_model.entities; e.active_section_plane = e.add_section_plane([0, 0, 1, -5])");
        Assert.Equal(new dvec4(0, 0, 1, -5), model.ActiveSectionPlane());
        // Captures the planes while one is active, so that state can be restored after it is
        // cleared.
        var planes = model.GetAllSectionPlanes();

        Host.Eval("Sketchup.active_model.entities.active_section_plane = nil");
        Assert.Null(model.ActiveSectionPlane());
        // Restoring the captured planes must make the captured plane active again.
        model.ApplyAllSectionPlanes(planes);

        Assert.Equal(new dvec4(0, 0, 1, -5), model.ActiveSectionPlane());
    });

    [Fact]
    public void ScatteredInstancesAreReadFromTheCommonPlugin() => Host.Run((_, model) =>
    {
        var tree = model.CreateDefinition("Tree");
        // Common.render_instances maps the definitions' entityID to plugin names, and each plugin
        // maps a definition to a list of hashes with a transformation. The 16 numbers are given
        // column by column, so x lands in the translation column.
        Host.Eval("m = Sketchup.active_model; t = m.definitions['Tree']; " +
                  "at = ->(x) { { transformation: Geom::Transformation.new([1,0,0,0, 0,1,0,0, 0,0,1,0, x,0,0,1]) } }; " +
                  "module Common; class << self; attr_accessor :render_instances; end; end; " +
                  "Common.render_instances = { m.definitions.entityID => { 'Scatter' => { t => [at.(1), at.(2)] }, 'Paint' => { t => [at.(3)] } } }");

        // Collects the Tree instances from both plugins, Scatter and Paint.
        var ofTree = model.GetSkatteredInstances(tree);
        var all = model.GetSkatteredInstances();
        // Removes the module again, because Ruby constants outlive the per-test model.
        Host.Eval("Object.send(:remove_const, :Common)");

        // Column3.x reads each transformation's x translation: 1 and 2 come from Scatter and 3
        // from Paint.
        Assert.Equal([1.0, 2.0, 3.0], ofTree.Select(m => m.Column3.x));
        // Called without a definition, the result is keyed by definition.
        Assert.Equal([1.0, 2.0, 3.0], all[tree].Select(m => m.Column3.x));
    });
}

public class ViewTests
{
    [Fact]
    public void TheViewDrawsPicksAndProjects() => Host.Run((_, model) =>
    {
        var definition = model.CreateDefinition("Lamp");
        // A 20-unit box centred on the origin, so the screen point where the origin projects lies
        // over the lamp.
        definition.Entities.AddBoundingBoxEdges(new dvec3(-10, -10, -10), new dvec3(10, 10, 10));
        var lamp = model.Entities.AddInstance(definition, dmat4.Identity);
        var view = model.ActiveView;

        view.SetLineStipple(LineStipplePattern.Dashed);
        view.DrawLine(dvec3.Zero, dvec3.UnitZ);
        var input = new SketchupFactory().CreateInputPoint();

        // The Dashed pattern shows up on the Ruby side as the stipple string "-".
        Assert.Equal("-", (string)Host.Eval("Sketchup.active_model.active_view.line_stipple"));
        Assert.Equal(1, (int)Host.Eval("Sketchup.active_model.active_view.drawn.size"));
        // Two points cannot make a triangle, so the call throws.
        Assert.Throws<ArgumentException>(() => view.DrawTriangles(dvec3.Zero, dvec3.UnitX));
        // The origin projects to 400,300, which lies inside the lamp's box, while 0,0 picks
        // nothing.
        Assert.Equal(lamp, view.PickInstance(400, 300));
        Assert.Null(view.PickInstance(0, 0));
        Assert.Equal(new dvec2(400, 300), view.ScreenCoords(dvec3.Zero));
        // A pick at that same screen point lands on the origin.
        Assert.True(input.Pick(view, 400, 300, null!));
        Assert.True((input.Position - dvec3.Zero).Length < 1e-9);
    });
}
