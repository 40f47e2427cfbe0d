using System.Text.Json;
using Eltador.Cad.EmbeddedData;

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
        var day = new DataObject(new DataObjectIdentifier(Guid.NewGuid(), ""), "sunny");
        await presets.ExecuteOperationsAsync(documents.ActiveDocument!, [new SetEmbeddedDataOperation(night), new SetEmbeddedDataOperation(day)]);

        var path = JsonSerializer.Serialize(Path.Combine(Path.GetTempPath(), $"presets-{Guid.NewGuid()}.skp"));
        PluginHost.Eval($"Sketchup.active_model.save({path}); Sketchup.file_new; Sketchup.open_file({path})");
        var reopened = documents.ActiveDocument!;
        Assert.Equal([night, day], presets.GetAllStoredData(reopened).OrderBy(d => d.Data));

        var modified = await PluginHost.Next<DataObjectsModifiedEventArgs>(raised => presets.DataObjectsModified += (_, e) => raised(e),
            () => PluginHost.Eval($"m = Sketchup.active_model; m.start_operation('Edit'); m.attribute_dictionary('Eltador.LightPresets*night')['{night.Identifier.Id}'] = 'bright'; m.commit_operation"));

        Assert.Same(reopened, modified.Document);
        Assert.Equal([night with { Data = "bright" }], modified.Modified);
        Assert.Empty(modified.Created);
        Assert.Equal(night with { Data = "bright" }, presets.GetStoredData(reopened, night.Identifier));
        Assert.Empty(PluginHost.Plugin.Cad.EmbeddedData.EltadorViews.GetAllStoredData(reopened));

        // In one batch the last operation on an object wins, and deleting what is not stored is left out.
        var dawn = new DataObject(new DataObjectIdentifier(Guid.NewGuid(), "night"), "dawn");
        var changes = await PluginHost.Next<DataObjectsModifiedEventArgs>(raised => presets.DataObjectsModified += (_, e) => raised(e),
            () => presets.ExecuteOperationsAsync(reopened, [
                new SetEmbeddedDataOperation(night), new DeleteEmbeddedDataOperation(night.Identifier), new SetEmbeddedDataOperation(dawn with { Data = "early" }),
                new SetEmbeddedDataOperation(dawn), new DeleteEmbeddedDataOperation(new DataObjectIdentifier(Guid.NewGuid(), "night"))]).Wait());
        Assert.Equal([dawn], changes.Created);
        Assert.Equal([night.Identifier], changes.Deleted);
        Assert.Equal([dawn, day], presets.GetAllStoredData(reopened).OrderBy(d => d.Data));
    }
}
