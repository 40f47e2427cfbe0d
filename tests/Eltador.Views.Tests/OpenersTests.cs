using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Cad.CustomObjects;
using Eltador.License.Services;
using Eltador.Views.Assets.Cosmos;
using Eltador.Views.CustomObjects;
using Eltador.Views.Licensing;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The licensed windows the plug-in's requests open: shown, and refused under the refusing licence.</summary>
public class OpenersTests
{
    [AvaloniaFact]
    public async Task AssetLibraryOpensOnceShowsTheRefusalAndAUserCloseOnlyHidesIt()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.Assets, nameof(ICadAssets.OpenAssetLibraryRequested));
        var window = await WaitForWindow<CosmosAssetLibraryWindow>();
        await AssertRefused(window);

        // The user's close, as the platform reports it (not a programmatic Close()).
        var platformClosing = (Func<WindowCloseReason, bool>)window.PlatformImpl!.GetType().GetProperty("Closing")!.GetValue(window.PlatformImpl)!;
        platformClosing(WindowCloseReason.WindowClosing);
        await WaitFor(() => !window.IsVisible);

        FakeCad.Raise(views.Cad.Assets, nameof(ICadAssets.OpenAssetLibraryRequested));
        Assert.Same(window, await WaitForWindow<CosmosAssetLibraryWindow>());
    }

    [AvaloniaFact]
    public async Task ObjectsRequestShowsTheObjectsWindowWithTheRefusal()
    {
        var customObjects = FakeCad.Create<ICadCustomObjects>();
        await using var views = await StartAsync(b => b.RegisterInstance(customObjects).As<ICadCustomObjects>());
        FakeCad.Raise(customObjects, nameof(ICadCustomObjects.OpenCustomObjectsDialogRequested));
        await AssertRefused(await WaitForWindow<CustomObjectsWindow>());
    }

    private static async Task AssertRefused(Window window)
    {
        LicenseOverlayControl? overlay = null;
        await WaitFor(() => (overlay = OverlayLayer.GetOverlayLayer(window)?.Children.OfType<LicenseOverlayControl>().FirstOrDefault()) is not null);
        Assert.False(EltadorWindow.GetIsWindowContentLicensed(window));
        Assert.Equal(ChaosLicenseError.NoValidLicense, ((LicenseState)overlay!.DataContext!).LicenseError);
        Assert.Equal(Localization.Licensing.LicenseWindow_Chaos_InvalidLicense_Error, overlay!.ErrorText);
    }

}
