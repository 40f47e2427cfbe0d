using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Cad.RenderingSync;
using Eltador.Localization;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;
using Eltador.Views.RendererAssetLibrary.Cosmos;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>Issue 17's jobs not covered elsewhere: leaving the asset library mode with a pending placement.</summary>
public class Issue17Tests
{
    [AvaloniaFact]
    public async Task A_pending_placement_asks_to_save_or_discard_when_leaving_the_asset_library_mode()
    {
        await using var views = await StartAsync(builder => builder.RegisterInstance(FakeCad.Create<ICadAssets>(new()
        {
            ["AssetTransformationCapabilities"] = new TransformationCapabilities { UniformScaling = true },
            ["PlacementStrategies"] = Array.Empty<IAssetPlacementStrategy>(),
        })), FakeCad.Create<Eltador.Cad.Documents.ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true }));
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var state = views.Container.Resolve<IApplicationState>();
        Press(window, PhysicalKey.L);
        await WaitFor(() => window.SidePanel is RendererCosmosAssetLibraryPanel);

        var assets = views.Container.Resolve<EltadorScene>().Assets;
        var key = new AssetModelKey(Guid.NewGuid(), AssetSourceType.Custom);
        await assets.BeginSingleAssetPlacementAsync(key, () => new AssetPlaceholder(assets, key.Source, key.VariantId, "Oak tree"));
        assets.CompletePlaceholderTransform();

        Press(window, PhysicalKey.L);
        var prompt = await WaitForWindow<DialogWindow>(w => w.Owner == window);
        Click(((Control)prompt.Footer!).GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, Miscellaneous.Generic_Discard_Button)));
        await WaitFor(() => state.GuiMode == GuiMode.Idle && !assets.HasPendingChanges);
        Assert.Null(window.SidePanel);
    }

    private static void Press(RendererWindow window, PhysicalKey key)
    {
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = key });
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyUpEvent, PhysicalKey = key });
    }
}
