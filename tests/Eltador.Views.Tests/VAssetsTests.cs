using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Eltador.Cad.Assets;
using Eltador.Cad.RenderingSync;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.RendererAssetLibrary;
using Eltador.Views.RendererAssetLibrary.Cosmos;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The renderer window's asset library mode (L): its side panel, the selection of placed assets.</summary>
public class VAssetsTests
{
    [AvaloniaFact]
    public async Task L_shows_the_asset_library_and_a_selected_placed_asset_shows_the_selection()
    {
        await using var views = await StartAsync(builder => builder.RegisterInstance(FakeCad.Create<ICadAssets>(new()
        {
            ["AssetTransformationCapabilities"] = new TransformationCapabilities { UniformScaling = true },
            ["PlacementStrategies"] = Array.Empty<IAssetPlacementStrategy>(),
        })));
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.L });
        await WaitFor(() => window.SidePanel is RendererCosmosAssetLibraryPanel);
        Assert.IsType<AssetLibraryContextualPanel>(window.ContextualPanel);
        var panel = window.SidePanel!;
        Assert.True(panel.GetLogicalDescendants().OfType<AssetLibraryHeaderPanel>().Single().IsVisible);

        var assets = views.Container.Resolve<EltadorScene>().Assets;
        var tree = new AssetPlaceholder(assets, AssetSourceType.Local, Guid.NewGuid(), "Oak tree");
        assets.SelectedAssets.Add(tree);
        var detail = panel.GetLogicalDescendants().OfType<AssetSelectionDetailPanel>().Single();
        await WaitFor(() => detail.IsVisible);
        var group = Assert.IsType<AssetInstanceGroupViewModel>(Assert.Single(detail.FindControl<ListBox>("AssetGroupsListBox")!.Items));
        Assert.Equal(("Oak tree", 1), (group.Asset.Name, group.Count));

        var selection = views.Container.Resolve<AssetSelectionViewModel>();
        selection.EditGroup(group);
        var groupDetail = panel.GetLogicalDescendants().OfType<AssetInstanceGroupDetailPanel>().Single();
        await WaitFor(() => groupDetail.IsVisible && !detail.IsVisible);
        Assert.Equal(tree.VariantId, Assert.IsType<VariantViewModel>(groupDetail.FindControl<ListBox>("VariantSelector")!.SelectedItem).VariantId);

        selection.DeleteAll();
        Assert.Empty(assets.SelectedAssets);
        Assert.IsType<DeleteAssetOperation>(Assert.Single(assets.PendingChanges));
        await WaitFor(() => !detail.IsVisible && !groupDetail.IsVisible);
    }
}
