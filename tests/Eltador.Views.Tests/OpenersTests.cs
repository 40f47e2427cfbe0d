/*
 * Drives the three licensed windows through the plug-in's open requests, under a licence that
 * StartAsync sets up so that it yields NoValidLicense. Each test raises a request event with
 * FakeCad.Raise, waits for the window with WaitForWindow, and then passes it to AssertRefused.
 * AssertRefused polls the window's overlay layer until a LicenseOverlayControl appears, then
 * checks the overlay's licence state, its texts, its size and where it takes the pointer. The
 * asset library test also closes its window through the platform's Closing callback and expects
 * the same instance on a second request. The renderer test runs the overlay's account link and
 * records what the process provider was asked to start.
 */
using System.Diagnostics;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Input;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.RenderingSync;
using Eltador.Execution;
using Eltador.License.Services;
using Eltador.Views.Assets.Cosmos;
using Eltador.Views.CustomObjects;
using Eltador.Views.Licensing;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The licensed windows the plug-in's requests open: shown, and covered by the refusal under the refusing licence.</summary>
public class OpenersTests
{
    [AvaloniaFact]
    public async Task AssetLibraryOpensOnceShowsTheRefusalAndAUserCloseOnlyHidesIt()
    {
        // await using disposes the started views when the test ends, even when an assertion throws
        // first.
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.Assets, nameof(ICadAssets.OpenAssetLibraryRequested));
        var window = await WaitForWindow<CosmosAssetLibraryWindow>();
        await AssertRefused(window);

        // The user's close, as the platform reports it (not a programmatic Close()).
        var platformClosing = (Func<WindowCloseReason, bool>)window.PlatformImpl!.GetType().GetProperty("Closing")!.GetValue(window.PlatformImpl)!;
        // The platform implementation's Closing callback is found by reflection and called with
        // WindowClosing; the window is expected to end up hidden rather than closed, which the
        // wait below and the Assert.Same after it check.
        platformClosing(WindowCloseReason.WindowClosing);
        await WaitFor(() => !window.IsVisible);

        FakeCad.Raise(views.Cad.Assets, nameof(ICadAssets.OpenAssetLibraryRequested));
        // Assert.Same shows that the second request reuses the hidden instance instead of building
        // a new window.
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

    [AvaloniaFact]
    public async Task StartRendererShowsTheRefusalOverTheRendererWindowWhoseLinksOpen()
    {
        var started = new List<string>();
        // Each ProcessStartInfo passed to the provider's Start is recorded by its FileName instead
        // of starting a process, and null is returned as the call's result.
        var processes = FakeCad.Create<IProcessProvider>(new() { ["Start"] = (Func<object?[]?, object?>)(args => { started.Add(((ProcessStartInfo)args![0]!).FileName); return null; }) });
        await using var views = await StartAsync(b => b.RegisterInstance(processes));
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        await AssertRefused(window);

        // The overlay's My account link runs its handler, which opens the account page through the shell.
        var overlay = OverlayLayer.GetOverlayLayer(window)!.Children.OfType<LicenseOverlayControl>().Single();
        // The link is picked by its localized content and its Command is run directly, so no
        // pointer input is involved; Single throws unless exactly one such link exists.
        overlay.GetVisualDescendants().OfType<AvaloniaTheme.HyperlinkButton>().Single(b => Equals(b.Content, Localization.Licensing.LicenseWindow_Chaos_MyAccount_Button)).Command!.Execute(null);
        // The collection expression requires exactly one start request, and it must name the
        // account page.
        Assert.Equal([ExternalLinks.MyChaosAccount], started);
    }

    private static async Task AssertRefused(Window window)
    {
        LicenseOverlayControl? overlay = null;
        // The assignment inside the predicate keeps the overlay it finds for the asserts below;
        // WaitFor retries until the overlay layer exists and holds an overlay.
        await WaitFor(() => (overlay = OverlayLayer.GetOverlayLayer(window)?.Children.OfType<LicenseOverlayControl>().FirstOrDefault()) is not null);
        Assert.False(EltadorWindow.GetIsWindowContentLicensed(window));
        // The overlay's DataContext is cast to LicenseState, so the assert throws if another type
        // is bound there.
        Assert.Equal(ChaosLicenseError.NoValidLicense, ((LicenseState)overlay!.DataContext!).LicenseError);
        Assert.Equal(Localization.Licensing.LicenseWindow_Chaos_LicenseNotice_Title, overlay!.Title);
        Assert.Equal(Localization.Licensing.LicenseWindow_Chaos_InvalidLicense_Error, overlay.ErrorText);
        // The overlay covers the window over a background that takes the pointer, its texts above its links.
        await WaitFor(() => overlay.Bounds == new Rect(window.ClientSize));
        // A point two pixels in from the bottom-left corner must hit the overlay itself, so its
        // background takes the pointer even away from its texts and links.
        await WaitForHit(window, () => new Point(2, window.ClientSize.Height - 2), overlay);
        // Only the first two visible text blocks, in visual tree order, are compared, so the title
        // and the error text must come before any link text in the tree.
        Assert.Equal([overlay.Title, overlay.ErrorText], overlay.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text).Take(2));
    }
}
