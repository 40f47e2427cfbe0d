/*
 * Exercises the light-preset embedded data of the host's documents: writing objects, saving and
 * reopening the model, and reading them back. It also checks the change events raised for edits
 * made directly in the model and for batches of operations. A second test drives the light
 * manager's view models against a running render session. It checks that a named preset and an
 * edited light reach the renderer and come back after the model is reopened. Both tests share the
 * host with the other tests in the "Host" collection.
 */
using System.Text.Json;
using Autofac;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.ExportedWorld;
using Eltador.Core.Logging;
using Eltador.Gui;
using Eltador.Sketchup.Host;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.ViewModels.LightManagement;

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class EmbeddedDataTests
{
    [Fact]
    public async Task Embedded_data_written_is_read_after_reopening_the_model_and_a_change_by_another_operation_is_reported()
    {
        PluginHost.Eval("Sketchup.file_new");
        var documents = PluginHost.Plugin.Cad.Documents;
        var presets = PluginHost.Plugin.Cad.EmbeddedData.LightPresets;
        var night = new DataObject(new DataObjectIdentifier(Guid.NewGuid(), "night"), "dim");
        // An empty name part is stored and read back like a named one.
        var day = new DataObject(new DataObjectIdentifier(Guid.NewGuid(), ""), "sunny");
        await presets.ExecuteOperationsAsync(documents.ActiveDocument!, [new SetEmbeddedDataOperation(night), new SetEmbeddedDataOperation(day)]);

        var path = JsonSerializer.Serialize(Path.Combine(Path.GetTempPath(), $"presets-{Guid.NewGuid()}.skp"));
        PluginHost.Eval($"Sketchup.active_model.save({path}); Sketchup.file_new; Sketchup.open_file({path})");
        var reopened = documents.ActiveDocument!;
        // Ordering by data puts "dim" before "sunny", matching [night, day].
        Assert.Equal([night, day], presets.GetAllStoredData(reopened).OrderBy(d => d.Data));

        // The Ruby edit writes into dictionary 'Eltador.LightPresets*night' under night's Guid,
        // and it is reported as night modified, so that is where the store keeps this object.
        var modified = await PluginHost.Next<DataObjectsModifiedEventArgs>(raised => presets.DataObjectsModified += (_, e) => raised(e),
            () => PluginHost.Eval($"m = Sketchup.active_model; m.start_operation('Edit'); m.attribute_dictionary('Eltador.LightPresets*night')['{night.Identifier.Id}'] = 'bright'; m.commit_operation"));

        Assert.Same(reopened, modified.Document);
        Assert.Equal([night with { Data = "bright" }], modified.Modified);
        Assert.Empty(modified.Created);
        Assert.Equal(night with { Data = "bright" }, presets.GetStoredData(reopened, night.Identifier));
        // Editing a light preset leaves the views store of the same document empty.
        Assert.Empty(PluginHost.Plugin.Cad.EmbeddedData.EltadorViews.GetAllStoredData(reopened));

        // In one batch the last operation on an object wins, and deleting what is not stored is left out.
        var dawn = new DataObject(new DataObjectIdentifier(Guid.NewGuid(), "night"), "dawn");
        var changes = await PluginHost.Next<DataObjectsModifiedEventArgs>(raised => presets.DataObjectsModified += (_, e) => raised(e),
            () => presets.ExecuteOperationsAsync(reopened, [
                new SetEmbeddedDataOperation(night), new DeleteEmbeddedDataOperation(night.Identifier), new SetEmbeddedDataOperation(dawn with { Data = "early" }),
                new SetEmbeddedDataOperation(dawn), new DeleteEmbeddedDataOperation(new DataObjectIdentifier(Guid.NewGuid(), "night"))]).Wait());
        // Night was set and then deleted, so only the delete is reported. Dawn was set to "early"
        // and then to "dawn", so it is created once with "dawn". The unknown identifier appears
        // nowhere.
        Assert.Equal([dawn], changes.Created);
        Assert.Equal([night.Identifier], changes.Deleted);
        // Ordered by data, "dawn" comes before "sunny".
        Assert.Equal([dawn, day], presets.GetAllStoredData(reopened).OrderBy(d => d.Data));
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_light_preset_made_and_applied_reaches_the_renderer_and_is_read_back_from_the_model_opened_again()
    {
        // A model with a point light, rendered with the views joined to the renderer as the host's start joins them.
        PluginHost.Eval("GC.start; Sketchup.file_new");
        await PluginHost.Get<ISketchupCustomObjects>().PlaceNewObjectAsync(new SphericalLight { LuminousIntensity = 100, LightSourceRadius = 0.05 });
        PluginHost.Eval("SketchupHost.mouse_move(400, 300); 2.times { SketchupHost.left_click(400, 300) }");
        var builder = new ContainerBuilder();
        builder.RegisterModule(new GuiModule(PluginHost.Plugin.Cad, PluginHost.Get<ILogger>()));
        using var ui = builder.Build();
        // The using order disposes joined before ui, so the join is undone while the container
        // still exists.
        using var joined = PluginLoader.JoinRenderer(ui);
        var lights = ui.Resolve<ILightManagement>();
        PluginHost.Click(Localization.Commands.Start_Title);
        try
        {
            // The single light placed above becomes the one CAD default once rendering has
            // started.
            await PluginHost.Until(() => lights.CadDefaults.Count == 1);

            // A preset is made, named and applied in the light manager, and the light made brighter in it.
            var panel = ui.Resolve<LightManagementViewModel>();
            panel.IsPresetActive = true;
            panel.Presets.Single().Name = "Evening";
            panel.Presets.Single().SaveCommand.Execute(null);
            var editor = new LightEditorViewModel(lights, [panel.Lights.Single()]);
            editor.Intensity.Value = 250;
            editor.Save();

            // The newest world sent to the renderer carries the edited intensity; Light looks at
            // the instance's definition, then searches its sub-instances depth first.
            Assert.Equal(250, Light(PluginLoader.Renderer.Worlds[^1].World.Geometry)?.Intensity);
            var path = JsonSerializer.Serialize(Path.Combine(Path.GetTempPath(), $"light-presets-{Guid.NewGuid()}.skp"));
            var document = PluginHost.Plugin.Cad.Documents.ActiveDocument!;
            // Saving waits until the stored presets contain the name, since the store is written
            // after the view model changes.
            await PluginHost.Until(() => PluginHost.Plugin.Cad.EmbeddedData.LightPresets.GetAllStoredData(document).Any(d => d.Data.Contains("Evening")));
            var made = lights.Presets.Single();
            PluginHost.Eval($"Sketchup.active_model.save({path}); Sketchup.file_new; Sketchup.open_file({path})");

            // Reopening is detected when the single preset is a different object from the one made
            // before saving.
            await PluginHost.Until(() => lights.Presets is [var read] && read != made);
            var reopened = ui.Resolve<LightManagementViewModel>();
            Assert.Equal(["Evening"], reopened.Presets.Select(p => p.Name));
            Assert.True(reopened.IsPresetActive);
            Assert.Equal(250, reopened.SelectedPreset!.Preset!.Lights.Values.Single().Intensity);
        }
        finally
        {
            var state = PluginHost.Get<CurrentRenderingStateProvider>().CurrentState;
            // The live sync session is stopped on the host thread whatever the outcome, so later
            // tests start without it.
            PluginHost.Run(() => state.Session?.StopLiveSyncAsync().GetAwaiter().GetResult());
        }

        static ExportedLight? Light(ExportedModelInstance instance) =>
            instance.Definition.Content as ExportedLight ?? instance.Definition.SubInstances.Select(Light).FirstOrDefault(l => l is not null);
    }
}
