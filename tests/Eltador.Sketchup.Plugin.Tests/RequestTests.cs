/*
 * Checks that toolbar commands that open a window in the renderer's UI raise their part's request
 * event. Each test subscribes and clicks through PluginHost.Next. The about request must arrive on
 * a thread other than the host's. The material editor request must carry the model's current
 * material.
 */
using Eltador.Cad.Materials;
using Eltador.Localization;

namespace Eltador.Sketchup.Plugin.Tests;

/// <summary>The toolbar's commands that ask the renderer's UI for a window raise their part's request.</summary>
[Collection("Host")]
public class RequestTests
{
    [Fact]
    public async Task The_about_command_raises_the_about_request_off_the_host_thread()
    {
        var hostThread = PluginHost.Run(() => Environment.CurrentManagedThreadId);
        var about = PluginHost.Plugin.Cad.AboutDialog;

        var (sender, thread) = await PluginHost.Next<(object?, int)>(raised => about.OpenAboutDialogRequested += (s, _) => raised((s, Environment.CurrentManagedThreadId)),
            () => PluginHost.Click(Commands.About_Title));

        Assert.Same(about, sender);
        Assert.NotEqual(hostThread, thread);
    }

    [Fact]
    public async Task The_material_editor_request_carries_the_selected_material()
    {
        // A new model whose current material is 'Brick', so the request's selected material has a
        // known name.
        PluginHost.Eval("Sketchup.file_new; m = Sketchup.active_model.materials.add('Brick'); Sketchup.active_model.materials.current = m");

        var args = await PluginHost.Next<MaterialEditorOpenEventArgs>(raised => PluginHost.Plugin.Cad.Materials.OpenMaterialEditorRequested += (_, e) => raised(e),
            () => PluginHost.Click(Commands.MaterialEditor_Title));

        Assert.Equal("Brick", args.SelectedMaterial?.Name);
    }
}
