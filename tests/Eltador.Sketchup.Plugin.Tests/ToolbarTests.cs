/*
 * Drives the plug-in's Eltador toolbar through Ruby, as the host would, and checks what its
 * commands do. The toolbar and the Extensions submenu list the same titles, and validation follows
 * the rendering state. Start exports the open model to the renderer, and an asset placement
 * reaches the rendered model. Live updates and camera sync flip both the state and the running
 * renderer. All tests share the one loaded plug-in in the Host collection, so tests that change
 * the rendering state or start a session restore it or stop the session.
 */
using Eltador.Cad.Assets;
using Eltador.Cad.Remote;
using Eltador.Cad.RenderingSync;
using Eltador.Localization;
using Eltador.Sketchup.Host;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.Plugin.UserInterface;
using Eltador.Bootstrapping;
using Eltador.Threading;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class ToolbarTests
{
    /// <summary>
    /// The expected order of commands, compared against both the toolbar and the submenu; the
    /// Objects and Feedback titles come from resource classes other than Commands.
    /// </summary>
    private static string[] Titles =>
    [
        Commands.Start_Title, Commands.LiveUpdates_Title, Commands.CameraSync_Title, SketchUp.Objects_Title,
        Commands.AssetLibrary_Title, Commands.MaterialLibrary_Title, Commands.MaterialEditor_Title, Commands.UploadManagement_Title,
        Commands.GeneralSettings_Title, Localization.Feedback.Feedback_Title, Commands.About_Title, Commands.BuyEltador_Title, Commands.UserArea_Title,
    ];

    [Fact]
    public void The_start_builds_the_toolbar_and_the_extensions_submenu_with_the_same_commands_and_their_icons()
    {
        // compact drops nil items, so only real commands are joined and compared in both lists.
        var toolbar = PluginHost.EvalString("UI.toolbars.find { |t| t.name == 'Eltador' }.items.compact.map(&:menu_text).join('|')");
        var menu = PluginHost.EvalString("UI.menu('Extensions').items.find { |m| m.is_a?(UI::Menu) && m.title == 'Eltador' }.items.compact.map(&:menu_text).join('|')");

        Assert.Equal(string.Join('|', Titles), toolbar);
        Assert.Equal(toolbar, menu);
        // Starting the plug-in must create exactly one Eltador toolbar, since every lookup here
        // takes the first toolbar with that name.
        Assert.Equal(1, PluginHost.Run(() => (int)Eltador.Ruby.RubyApi.rb_eval_string("UI.toolbars.count { |t| t.name == 'Eltador' }")));
        // The first item is Start, whose small icon must resolve to an existing file on disk.
        var icon = PluginHost.EvalString("UI.toolbars.find { |t| t.name == 'Eltador' }.items[0].small_icon");
        Assert.EndsWith("start_light.svg", icon);
        Assert.True(File.Exists(icon));
    }

    [Fact]
    public void Validation_recomputes_enabled_checked_and_status_text_from_the_rendering_state()
    {
        var state = PluginHost.Get<CurrentRenderingStateProvider>();
        const string start = "UI.toolbars.find { |t| t.name == 'Eltador' }.items.compact[0]";
        const string liveUpdates = "UI.toolbars.find { |t| t.name == 'Eltador' }.items.compact[1]";
        var previous = state.CurrentState;
        try
        {
            // Validation returns SketchUp's command flags: 0 enabled, 1 greyed, 8 checked. With
            // the live-link export running, Start is greyed and shows the disabled help text, and
            // live updates, not requested, give 0.
            state.CurrentState = previous with { ExportTarget = ExportTarget.EnvisionLiveLink, AreLiveUpdatesRequested = false };
            Assert.Equal(1, PluginHost.Run(() => (int)Eltador.Ruby.RubyApi.rb_eval_string($"{start}.validate")));
            Assert.Equal(Commands.Eltador_EnvisionLiveLinkRunning_Disabled_HelpText, PluginHost.EvalString($"{start}.status_bar_text"));
            Assert.Equal(0, PluginHost.Run(() => (int)Eltador.Ruby.RubyApi.rb_eval_string($"{liveUpdates}.validate")));

            // With no export target and live updates requested, Start is enabled again with its
            // normal help text, and live updates validate as checked.
            state.CurrentState = previous with { ExportTarget = ExportTarget.None, AreLiveUpdatesRequested = true };
            Assert.Equal(0, PluginHost.Run(() => (int)Eltador.Ruby.RubyApi.rb_eval_string($"{start}.validate")));
            Assert.Equal(Commands.Start_HelpText, PluginHost.EvalString($"{start}.status_bar_text"));
            Assert.Equal(8, PluginHost.Run(() => (int)Eltador.Ruby.RubyApi.rb_eval_string($"{liveUpdates}.validate")));
        }
        finally
        {
            // Restored in finally so later tests see the original state even when an assertion
            // fails.
            state.CurrentState = previous;
        }
    }

    [Fact]
    public void Start_renders_the_open_model_on_the_renderer()
    {
        // A fresh model with one group holding a 100 by 100 square face, so the exported world has
        // content to look for.
        PluginHost.Eval("""
            Sketchup.file_new
            g = Sketchup.active_model.entities.add_group
            g.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0], [0, 100, 0])
            """);
        // The renderer is shared across tests, so the count is taken first and the click must add
        // exactly one world.
        var before = PluginLoader.Renderer.Worlds.Count;

        PluginHost.Click(Commands.Start_Title);

        var renderer = PluginLoader.Renderer;
        Assert.Equal(before + 1, renderer.Worlds.Count);
        Assert.False(renderer.IsExporting);
        Assert.NotNull(renderer.Camera);
        var world = renderer.Worlds[^1].World;
        // The group shows up as a top-level instance that has sub-instances or faces of its own.
        Assert.Contains(world.Geometry.Definition.SubInstances, i => i.Definition.SubInstances.Length > 0 || i.Definition.Content?.Faces.Length > 0);
        var state = PluginHost.Get<CurrentRenderingStateProvider>().CurrentState;
        Assert.Equal(ExportTarget.Eltador, state.ExportTarget);
        // Stopped on the Ruby thread so the next test starts without a running session.
        PluginHost.Run(() => state.Session!.StopLiveSyncAsync().GetAwaiter().GetResult());
    }

    [Fact]
    public async Task A_placement_applied_in_the_asset_library_mode_reaches_the_rendered_model_and_fails_after_the_renderer_stopped()
    {
        PluginHost.Eval("Sketchup.file_new");
        PluginHost.Click(Commands.Start_Title);
        // Cast to the remote consumer to reach its Session, which is stopped before the second
        // placement.
        var consumer = (RemoteCadConsumer)PluginHost.Get<ICadConsumer>();
        var assets = new AssetsSceneModel(new CadAssetOperationApplier(consumer));
        // Places a new custom asset with a one-triangle outline moved 1 along x, completes the
        // transform and applies it, returning the operations that failed with their errors.
        async Task<IList<(IAssetOperation, Exception)>> PlaceAsync()
        {
            var key = new AssetModelKey(Guid.NewGuid(), AssetSourceType.Custom);
            await assets.BeginSingleAssetPlacementAsync(key, () => new AssetPlaceholder(assets, key.Source, key.VariantId, "Oak tree")
            {
                Outline = new() { Points = [new vec3(0, 0, 0), new vec3(1, 0, 0), new vec3(0, 1, 0)], TriangleIndices = [0, 1, 2] },
                Transformation = dmat4.Translate(new dvec3(1, 0, 0)),
            });
            assets.CompletePlaceholderTransform();
            return await assets.ApplyChangesAsync(new Progress<int>());
        }

        Assert.Empty(await PlaceAsync());
        // Expected: the placeholder's name, one face from the single triangle, and an x
        // translation of 1 read back as 39.37, one metre in SketchUp's inch units.
        Assert.Equal("Oak tree 1 39.37", PluginHost.EvalString(
            "i = Sketchup.active_model.entities.grep(Sketchup::ComponentInstance)[0]; \"#{i.definition.name} #{i.definition.entities.grep(Sketchup::Face).size} #{format('%.2f', i.transformation.to_a[12])}\""));

        PluginHost.Run(() => consumer.Session!.StopLiveSyncAsync().GetAwaiter().GetResult());
        // With the renderer stopped the placement fails as one operation, yet the failed change is
        // no longer left pending.
        Assert.Single(await PlaceAsync());
        Assert.False(assets.HasPendingChanges);
    }

    [Fact]
    public void Start_without_an_open_document_shows_a_message_and_requests_nothing()
    {
        // A document tracker of its own, whose document the host closed.
        var noDocument = PluginHost.Run(() =>
        {
            // Built on the Ruby thread from the plug-in's own services, so it differs from the
            // host's tracker only once OnQuit closes its document.
            var documents = new WindowsSketchupDocuments(PluginHost.Get<Eltador.Sketchup.SketchupApi.Sketchup.ISketchup>(),
                PluginHost.Get<Eltador.Core.Logging.ILogger>(), PluginHost.Get<ICadDispatcher>(), PluginHost.Get<ISynchronizedEventQueue>());
            documents.OnQuit();
            return documents;
        });
        var requested = false;
        PluginHost.Get<SketchupRenderingSync>().StartRendererRequested += (_, _) => requested = true;
        // A UI definition with the closed-document tracker overriding ISketchupDocuments; its
        // toolbar is added after the others, hence UI.toolbars.last below.
        PluginHost.Run(() => PluginHost.Plugin.Services.Resolve<SketchupUiDefinition>(DependencyOverride.Create<ISketchupDocuments>(noDocument)).CreateToolbar());

        PluginHost.Eval("UI.toolbars.last.items[0].invoke");

        // Start refuses with the open-document message instead of raising StartRendererRequested.
        Assert.Equal(Commands.RequireOpenDocument, PluginHost.EvalString("UI.messages.last"));
        Assert.False(requested);
    }

    [Fact]
    public void Live_updates_and_camera_sync_toggle_the_rendering_state_and_tell_the_running_renderer()
    {
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        var renderer = PluginLoader.Renderer;
        PluginHost.Eval("Sketchup.file_new");
        PluginHost.Click(Commands.Start_Title);
        // Taken after Start so the renderer is running and receives each toggle.
        var before = provider.CurrentState;
        try
        {
            // Each click flips its setting once; the second pair below flips them back to the
            // starting values.
            PluginHost.Click(Commands.LiveUpdates_Title);
            PluginHost.Click(Commands.CameraSync_Title);

            Assert.Equal(!before.AreLiveUpdatesRequested, provider.CurrentState.AreLiveUpdatesRequested);
            Assert.Equal(!before.AreLiveUpdatesRequested, renderer.AreLiveUpdatesRequested);
            Assert.Equal(!before.IsCameraSyncEnabled, provider.CurrentState.IsCameraSyncEnabled);
            Assert.Equal(!before.IsCameraSyncEnabled, renderer.IsCameraSyncEnabled);

            PluginHost.Click(Commands.LiveUpdates_Title);
            PluginHost.Click(Commands.CameraSync_Title);
            Assert.Equal(before.AreLiveUpdatesRequested, renderer.AreLiveUpdatesRequested);
            Assert.Equal(before.IsCameraSyncEnabled, renderer.IsCameraSyncEnabled);
        }
        finally
        {
            // Session may be null if Start did not open one, so the stop is skipped then.
            PluginHost.Run(() => provider.CurrentState.Session?.StopLiveSyncAsync().GetAwaiter().GetResult());
        }
    }
}
