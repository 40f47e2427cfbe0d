using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Cad.Remote;
using Eltador.Cad.RenderingSync;
using Eltador.Core;
using Eltador.EltadorSettings;
using Eltador.Localization;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.Views.RendererAssetLibrary.Cosmos;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>Issue 17's jobs not covered elsewhere: placing a custom asset from the asset library mode, leaving it with a pending placement.</summary>
public class Issue17Tests
{
    [AvaloniaFact]
    public async Task A_custom_asset_placed_in_the_asset_library_mode_goes_to_the_live_session_and_a_pending_one_asks_to_save_or_discard_when_leaving()
    {
        var folder = Directory.CreateTempSubdirectory("placement-tests").FullName;
        CustomAssetFolder.WriteAsset(folder, new CustomAssetRecord { Id = Guid.NewGuid(), Name = "Oak tree", Created = DateTimeOffset.UtcNow, Points = [[0, 0, 0], [1, 0, 0], [0, 1, 0]], Triangles = [0, 1, 2] }, null);
        ICadAssetOperation[] applied = [];
        var session = FakeCad.Create<ICadRenderingSession>(new()
        {
            ["ExecuteAssetOperationsAsync"] = (Func<object?[]?, object?>)(args =>
            {
                applied = (ICadAssetOperation[])args![1]!;
                return Task.FromResult(applied.Select(_ => AssetOperationResult.Success).ToArray());
            }),
        });
        var sync = FakeCad.Create<ICadRenderingSync>(new() { ["ExportAndStartLiveSyncAsync"] = Task.FromResult(session) });
        var consumer = new RemoteCadConsumer([FakeCad.Create<ILiveViewport>()], new EmptyLogger());
        consumer.Connect(FakeCad.Create<Eltador.Cad.ICad>(new() { ["RenderingSync"] = sync }));
        FakeCad.Raise(sync, nameof(ICadRenderingSync.StartRendererRequested));
        await using var views = await StartAsync(builder =>
        {
            builder.RegisterInstance(consumer);
            builder.RegisterInstance(FakeCad.Create<ICadAssets>(new()
            {
                ["AssetTransformationCapabilities"] = new TransformationCapabilities { UniformScaling = true },
                ["PlacementStrategies"] = Array.Empty<IAssetPlacementStrategy>(),
            }));
        }, FakeCad.Create<Eltador.Cad.Documents.ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true }));
        views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData.SetValue<Setting.LocalAssetsDirectory, string>(folder);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var state = views.Container.Resolve<IApplicationState>();
        Press(window, PhysicalKey.L);
        await WaitFor(() => window.SidePanel is RendererCosmosAssetLibraryPanel);

        var assets = views.Container.Resolve<EltadorScene>().Assets;
        var library = window.SidePanel!.GetLogicalDescendants().OfType<RendererCustomAssetLibraryPanel>().Single();
        var libraryModel = (CustomAssetLibraryViewModel)library.DataContext!;
        window.SidePanel.GetLogicalDescendants().OfType<TabItem>().Single(t => t.Name == "CustomAssetsLibrarySection").IsSelected = true;
        await WaitFor(() => libraryModel.AssetSource.Count == 1);
        library.PlaceAssetCommand.Execute(libraryModel.AssetSource[0].Value);
        await WaitFor(() => assets.IsPlaceholderTransformActive);
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new PointerPressedEventArgs(surface, new Pointer(0, PointerType.Mouse, true), window, default, 0,
            new PointerPointProperties(RawInputModifiers.None, PointerUpdateKind.LeftButtonPressed), KeyModifiers.None));
        ApplicationCommands.Save.Execute(null, window.ContextualPanel!);
        await WaitFor(() => applied.Length == 1 && !assets.HasPendingChanges);
        var created = Assert.IsType<CreateOperation>(applied[0]);
        Assert.Equal(("Oak tree", 3, AssetSourceType.Local), (created.Asset.Name, created.Asset.Points.Length, created.Asset.AssetSource));

        var key = new AssetModelKey(Guid.NewGuid(), AssetSourceType.Custom);
        await assets.BeginSingleAssetPlacementAsync(key, () => new AssetPlaceholder(assets, key.Source, key.VariantId, "Oak tree"));
        assets.CompletePlaceholderTransform();

        Press(window, PhysicalKey.L);
        var prompt = await WaitForWindow<DialogWindow>(w => w.Owner == window);
        Click(((Control)prompt.Footer!).GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, Miscellaneous.Generic_Discard_Button)));
        await WaitFor(() => state.GuiMode == GuiMode.Idle && !assets.HasPendingChanges);
        Assert.Null(window.SidePanel);
        Directory.Delete(folder, true);
    }

    private static void Press(RendererWindow window, PhysicalKey key)
    {
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = key });
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyUpEvent, PhysicalKey = key });
    }
}
