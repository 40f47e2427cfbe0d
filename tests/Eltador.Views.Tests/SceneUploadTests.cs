/*
 * Drives the scene upload dialog together with the CloudClientApp resolved from the container. The
 * dialog's web view connects to the app, and RequestUpload starts an export that needs a renderer
 * screenshot. With a running renderer and an open, accessible document, the export writes the
 * listed files and uploads the package under the document's name. The screenshot is taken at 4800
 * by 2700 in raw HDR. Without a running renderer the screenshot fails and the dialog closes on a
 * fatal error. Both tests expect the screenshot resolution setting to read Current afterwards.
 */
using Autofac;
using Avalonia.Headless.XUnit;
using Chaos.CloudClient.StandIn;
using Eltador.Cad.Documents;
using Eltador.EltadorSettings;
using Eltador.RendererApi.StandIn;
using Eltador.ViewModels;
using Eltador.ViewModels.Standalone;
using Eltador.Views.CloudCollaboration;
using Eltador.Views.WebView.StandIn;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The scene upload dialog: the cloud client app's request exported with its screenshot and uploaded, or its failure reported.</summary>
public class SceneUploadTests
{
    [AvaloniaFact]
    public async Task TheRequestedSceneIsExportedWithItsScreenshotAndUploaded()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true });
        // The document goes in as StartAsync's second argument, with no extra registrations.
        await using var views = await StartAsync(null, document);
        var renderer = views.Container.Resolve<EltadorInstance>();
        // The renderer is started directly rather than by request, so the screenshot has a running
        // renderer to capture from.
        renderer.Start();
        var app = views.Container.Resolve<CloudClientApp>();

        var dialog = views.Container.Resolve<SceneUploadDialog>();
        dialog.Show();
        var webView = (StandInWebView)dialog.Content!;
        // The page must be loaded and the app connected before the scene name can be checked.
        await WaitFor(() => webView.Url != null && app.IsConnected);
        Assert.Equal("House", app.SceneName);

        app.RequestUpload();
        await WaitFor(() => app.UploadedPackage != null);
        Assert.Equal("House", views.Server.Store.Packages[app.UploadedPackage!.Value].Details!.ProjectName);
        // The file list is compared in order, so the app must report the files in exactly this
        // order.
        Assert.Equal(["CollaborationThumbnails/scene.exr", "CollaborationThumbnails/scene.png", "SceneData.json", "index.html", "standalone.json"], app.ExportedFiles);
        // The last progress value reported must be 100.
        Assert.Equal(100, app.Progress[^1]);
        Assert.Equal((4800u, 2700u, true), (renderer.Screenshots.Taken[0].Width, renderer.Screenshots.Taken[0].Height, renderer.Screenshots.Taken[0].RawHdr));
        // The user's capture size comes back, and the export no longer holds the renderer's capture.
        var settings = views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData;
        Assert.Equal(BasicTypes.ScreenshotResolution.Current, settings.GetValue<Setting.ScreenshotResolution, BasicTypes.ScreenshotResolution>());
        Assert.False(views.Container.Resolve<StandaloneExportState>().IsRunning);

        dialog.Close();
        // Closing the dialog is expected to disconnect the app.
        await WaitFor(() => !app.IsConnected);
    }

    [AvaloniaFact]
    public async Task AnExportFailureIsReportedAsFatalAndTheDialogCloses()
    {
        await using var views = await StartAsync();
        var app = views.Container.Resolve<CloudClientApp>();
        var dialog = views.Container.Resolve<SceneUploadDialog>();
        dialog.Show();
        await WaitFor(() => app.IsConnected);

        // The renderer is not running, so the screenshot fails.
        app.RequestUpload();
        // The dialog closes itself on the failure, so the test waits for it to become hidden.
        await WaitFor(() => !dialog.IsVisible);
        Assert.Equal(Chaos.CloudClient.Adapter.Dto.SceneErrorSeverity.Fatal, app.Error!.Severity);
        Assert.Null(app.UploadedPackage);
        Assert.Equal(BasicTypes.ScreenshotResolution.Current,
            views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData.GetValue<Setting.ScreenshotResolution, BasicTypes.ScreenshotResolution>());
    }
}
