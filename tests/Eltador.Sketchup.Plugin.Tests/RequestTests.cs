using Eltador.Cad;
using Eltador.Cad.Assets;
using Eltador.Cad.Materials;
using Eltador.Events;
using Eltador.Sketchup.Plugin.CustomObjects;

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class RequestTests
{
    /// <summary>The toolbar's buttons from Objects on (by their place among the commands), each with the request event it raises.</summary>
    public static TheoryData<int, string> Requests => new()
    {
        { 3, "objects" }, { 4, "asset library" }, { 5, "material library" }, { 6, "material editor" }, { 7, "upload management" },
        { 8, "settings" }, { 9, "feedback" }, { 10, "about" }, { 11, "buy" }, { 12, "user area" },
    };

    private static void Click(int command) => PluginHost.Eval($"UI.toolbars.find {{ |t| t.name == 'Eltador' }}.items.compact[{command}].invoke");

    private static void Subscribe(string request, Action<object> raised)
    {
        var cad = PluginHost.Plugin.Cad;
        switch (request)
        {
            case "objects": PluginHost.Get<ISketchupCustomObjects>().OpenCustomObjectsDialogRequested += (_, e) => raised(e); break;
            case "asset library": cad.Assets.OpenAssetLibraryRequested += (_, e) => raised(e); break;
            case "material library": cad.Materials.OpenMaterialLibraryRequested += (_, e) => raised(e); break;
            case "material editor": cad.Materials.OpenMaterialEditorRequested += (_, e) => raised(e); break;
            case "upload management": cad.UploadManagement.OpenUploadManagementDialogRequested += (_, e) => raised(e); break;
            case "settings": cad.Settings.OpenGeneralSettingsDialogRequested += (_, e) => raised(e); break;
            case "feedback": cad.FeedbackDialog.OpenFeedbackDialogRequested += (_, e) => raised(e); break;
            case "about": cad.AboutDialog.OpenAboutDialogRequested += (_, e) => raised(e); break;
            case "buy": cad.License.OpenEltadorStoreRequested += (_, e) => raised(e); break;
            case "user area": cad.License.OpenUserAreaRequested += (_, e) => raised(e); break;
        }
    }

    [Theory]
    [MemberData(nameof(Requests))]
    public async Task Each_command_raises_its_request(int button, string request)
    {
        var args = await PluginHost.Next<object>(raised => Subscribe(request, raised), () => Click(button));

        Assert.IsAssignableFrom<EventArgs>(args);
    }

    [Fact]
    public async Task The_material_editor_request_carries_the_selected_material()
    {
        PluginHost.Eval("Sketchup.file_new; m = Sketchup.active_model.materials.add('Brick'); Sketchup.active_model.materials.current = m");

        var args = await PluginHost.Next<MaterialEditorOpenEventArgs>(raised => PluginHost.Plugin.Cad.Materials.OpenMaterialEditorRequested += (_, e) => raised(e),
            () => Click(6));

        Assert.Equal("Brick", args.SelectedMaterial?.Name);
    }
}
