/*
 * Checks the video mode at two levels. Three tests build VideoCaptureState, VideoPathFileManager
 * and VideoExporter by hand over one shared VideoPathEditor, EltadorInstance and ApplicationState,
 * so the view model, the capture state and the file manager all see the same path. The two
 * Avalonia tests instead start the full container with TestViews, raise the CAD's start-renderer
 * request, wait for the RendererWindow and drive it with key presses through Press. They replace
 * the window's storage provider by reflection so that file pickers return a chosen path. xUnit
 * builds a fresh instance, with its own temporary folder, for each test.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Documents;
using Eltador.Cad.RenderingSync;
using Eltador.Core;
using Eltador.FileSystem;
using Eltador.License;
using Eltador.License.Services;
using Eltador.Renderer;
using Eltador.RendererApi.StandIn;
using Eltador.VideoRecording;
using Eltador.ViewModels;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.VideoRecording;
using Eltador.ViewModels.WorldTransfer;
using Eltador.Views.VideoRecording;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The video mode: its path editor and keyframes in the renderer window, its path files and export, over the renderer stand-in.</summary>
public sealed class VideoTests : IDisposable
{
    /// <summary>
    /// A separate folder per test. Dispose deletes it with its files, and the licence test expects
    /// it to stay empty.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("video-tests").FullName;
    private readonly EltadorInstance _instance = new();
    private readonly VideoPathEditor _editor = new();
    private readonly ApiCaptureState _apiCaptureState = new();
    private readonly ICadDocument _document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House" });
    /// <summary>
    /// Built over an empty container. Tests that save or load paths first enter Visualization mode
    /// on it.
    /// </summary>
    private readonly ApplicationState _applicationState = new(new ContainerBuilder().Build());
    private readonly Eltador.ViewModels.ProjectSettings _projectSettings = new();
    private readonly VideoCaptureState _captureState;

    /// <summary>
    /// The instance is started before VideoCaptureState is built over it. The observer's Source is
    /// _document, so the active path is the House document's.
    /// </summary>
    public VideoTests()
    {
        _instance.Start();
        var observer = FakeCad.Create<IRendererActiveDocumentObserver>(new() { ["Source"] = _document });
        _captureState = new VideoCaptureState(_instance, _apiCaptureState, FakeCad.Create<ICadDocuments>(), observer, _editor);
    }

    [Fact]
    public async Task VideoPathSavedAndOpenedBackIsEqual()
    {
        await _applicationState.TryEnterGuiModeAsync(GuiMode.Visualization);
        // The view model wraps the same _editor that the capture state was given, so its edits
        // show up as a Modified active path.
        var viewModel = new ViewModels.VideoRecording.VideoEditorViewModel(_editor);
        viewModel.AppendKeyframe();
        viewModel.AppendKeyframe();
        viewModel.AppendKeyframe();
        // With three keyframes and a 20-second path, moving the second keyframe to 4 seconds gives
        // the effective timestamps 0, 4 and 20 that are checked after loading.
        viewModel.PathLength = TimeSpan.FromSeconds(20);
        viewModel.KeyframeViewModel!.OverrideTimeOfDay = true;
        viewModel.SelectedKeyframe = viewModel.Keyframes[1];
        viewModel.KeyframeViewModel!.Timestamp = TimeSpan.FromSeconds(4);
        Assert.Equal(VideoPathState.Modified, _captureState.ActiveVideoPath!.State);
        // The editor's path is captured before saving, so the round trip can be compared against
        // it.
        var saved = _editor.GetVideoPath();

        var files = new VideoPathFileManager(_captureState, new NativeFileSystemProvider(new EmptyLogger()), _projectSettings, _applicationState);
        var file = Path.Combine(_folder, "Eltador_VideoPath.xml");
        // Saving marks the path Clean. CreateNewPath then empties the keyframes, so only the load
        // can bring them back.
        files.SavePath(_document, file);
        Assert.Equal(VideoPathState.Clean, _captureState.ActiveVideoPath.State);
        viewModel.CreateNewPath();
        Assert.Empty(viewModel.Keyframes);

        files.LoadPath(_document, file);

        // The loaded path must equal the captured one. Its length, timestamps, the third
        // keyframe's 12-hour time of day and the last used file path must all come back.
        Assert.Equal(saved, _editor.GetVideoPath());
        Assert.Equal(3, _captureState.ActiveVideoPath.KeyframeCount);
        Assert.True(_captureState.HasValidPath);
        Assert.Equal(TimeSpan.FromSeconds(20), viewModel.PathLength);
        Assert.Equal([TimeSpan.Zero, TimeSpan.FromSeconds(4), TimeSpan.FromSeconds(20)], viewModel.Keyframes.Select(k => k.EffectiveTimestamp));
        Assert.Equal(TimeSpan.FromHours(12), viewModel.Keyframes[2].TimeOfDay);
        Assert.Equal(file, files.LastUsedFilePath);
    }

    [Fact]
    public void OpeningAFileThatIsNoVideoPathFailsAndKeepsNoPath()
    {
        // Wait blocks on the mode change because this test is synchronous.
        _applicationState.TryEnterGuiModeAsync(GuiMode.Visualization).Wait();
        var file = Path.Combine(_folder, "notes.xml");
        // Well-formed XML whose root is not a video path.
        File.WriteAllText(file, "<Notes />");
        var files = new VideoPathFileManager(_captureState, new NativeFileSystemProvider(new EmptyLogger()), _projectSettings, _applicationState);

        // Loading must throw InvalidOperationException with the file name in its message, and must
        // leave no path registered for the document.
        var error = Assert.Throws<InvalidOperationException>(() => files.LoadPath(_document, file));

        Assert.Contains("notes.xml", error.Message);
        Assert.False(_captureState.VideoPaths.ContainsKey(_document));
    }

    [Fact]
    public async Task VideoExportIsRefusedWithoutAVideoLicence()
    {
        // Two keyframes give the exporter a usable path, so only the licence is left to refuse the
        // export.
        _editor.InsertKeyframe(0);
        _editor.InsertKeyframe(1);
        var refusingLicence = FakeCad.Create<ILicenseLogic>(new() { ["IsFeatureVideoAvailable"] = false });
        var liveUpdates = new LiveUpdatesState();
        var exporter = new VideoExporter(_instance, refusingLicence, _captureState, _applicationState, _projectSettings, liveUpdates);

        // CanExport is false and ExportVideoAsync throws. Afterwards no file is written, capture
        // stays available and live updates are not left blocked.
        Assert.False(exporter.CanExport());
        await Assert.ThrowsAsync<EltadorLicenseInvalidException>(() =>
            exporter.ExportVideoAsync(Path.Combine(_folder, "movie.png"), new Progress.ProgressInfo()));

        Assert.Empty(Directory.GetFiles(_folder));
        Assert.True(_captureState.IsAvailable);
        Assert.False(liveUpdates.IsBlocked);
    }

    [AvaloniaFact]
    public async Task APathMadeInTheVideoModeIsExportedFromItsStrip()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true });
        // MaterialsTests.ValidSessions is registered as a single IChaosSessionManager.
        // ActiveLicenseGuard is resolved next, so an instance is created before the renderer is
        // requested.
        await using var views = await StartAsync(b => b.RegisterType<MaterialsTests.ValidSessions>().As<IChaosSessionManager>().SingleInstance(), document);
        views.Container.Resolve<ActiveLicenseGuard>();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        // Keys are only sent once the instance reports that it is running.
        await WaitFor(() => views.Container.Resolve<EltadorInstance>().IsRunning);

        // From the window's own mode without a panel: V, two keyframes (Esc leaves the first), then the strip's Export.
        Press(window, PhysicalKey.V);
        // V enters the video mode, and the timeline panel becomes the contextual panel.
        await WaitFor(() => window.ContextualPanel is VideoTimelinePanel);
        var editor = views.Container.Resolve<VideoEditorViewModel>();
        Press(window, PhysicalKey.K);
        await WaitFor(() => editor.Keyframes.Count == 1);
        // Each keyframe count is awaited before the next key press, so a press is never sent ahead
        // of the previous keyframe.
        Press(window, PhysicalKey.Escape);
        Press(window, PhysicalKey.K);
        await WaitFor(() => editor.Keyframes.Count == 2);
        // CanExecute is polled, with the panel as target, until the command can run, and the
        // command is then executed on that same panel.
        await WaitFor(() => VideoTimelinePanel.ExportVideoCommand.CanExecute(null, window.ContextualPanel));
        VideoTimelinePanel.ExportVideoCommand.Execute(null, window.ContextualPanel);
        var dialog = await WaitForWindow<VideoExportWindow>();
        var movie = Path.Combine(_folder, "movie.mp4");
        var picked = FakeCad.Create<IStorageFile>(new() { ["Path"] = new Uri(movie) });
        var files = FakeCad.Create<IStorageProvider>(new() { ["SaveFilePickerAsync"] = Task.FromResult<IStorageFile?>(picked) });
        // TopLevel's private storage provider field on the dialog is replaced, so the save picker
        // returns movie.mp4 without a native dialog.
        typeof(TopLevel).GetField("_storageProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(dialog, files);
        // The export button is found by its localized caption and must be the only such button.
        Click(dialog.GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, Localization.Commands.VideoExport_Title)));

        // Success means the file exists and the dialog has closed. Its content must start with the
        // first frame's text.
        await WaitFor(() => File.Exists(movie) && !dialog.IsVisible);
        Assert.StartsWith("frame 0 at", File.ReadAllText(movie));
    }

    [AvaloniaFact]
    public async Task TheVKeyOpensThePathEditorAndAKeyframeRecordsTheCamera()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true });
        await using var views = await StartAsync(null, document);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        await WaitFor(() => views.Container.Resolve<EltadorInstance>().IsRunning);

        Press(window, PhysicalKey.V);
        // V opens the edit panel at the side and the timeline as the contextual panel, and sets
        // the application state's mode to Video.
        await WaitFor(() => window.SidePanel is VideoEditPanel && window.ContextualPanel is VideoTimelinePanel);
        Assert.Equal(GuiMode.Video, views.Container.Resolve<IApplicationState>().GuiMode);

        Press(window, PhysicalKey.K);
        var viewModel = views.Container.Resolve<VideoEditorViewModel>();
        await WaitFor(() => viewModel.Keyframes.Count == 1);
        // The keyframe must hold the renderer camera's current value. The path then has one
        // keyframe, is Modified, and the edit panel requires a save prompt.
        Assert.Equal(views.Container.Resolve<RendererCamera>().Current, viewModel.Keyframes[0].Camera);
        var path = views.Container.Resolve<VideoCaptureState>().ActiveVideoPath!;
        Assert.Equal((1, VideoPathState.Modified), (path.KeyframeCount, path.State));
        Assert.True(((VideoEditPanel)window.SidePanel!).SavePromptRequired);

        // Leaving the mode asks to save the path: Save asks for its file and writes it there.
        var file = Path.Combine(_folder, "path.xml");
        // The provider finds no folder for a path, and its save picker returns path.xml, so the
        // save is written there.
        var files = FakeCad.Create<IStorageProvider>(new()
        {
            ["TryGetFolderFromPathAsync"] = Task.FromResult<IStorageFolder?>(null),
            ["SaveFilePickerAsync"] = Task.FromResult<IStorageFile?>(FakeCad.Create<IStorageFile>(new() { ["Path"] = new Uri(file) })),
        });
        typeof(TopLevel).GetField("_storageProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(window, files);
        // Pressing V again leaves the mode, which opens a dialog owned by the renderer window.
        Press(window, PhysicalKey.V);
        var prompt = await WaitForWindow<DialogWindow>(w => w.Owner == window);
        // Save is looked up by its localized caption among the prompt footer's buttons.
        Click(((Control)prompt.Footer!).GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, Localization.Miscellaneous.Generic_Save_Button)));
        // The side panel closing and the file existing together show that the save ran and the
        // mode was left.
        await WaitFor(() => window.SidePanel is null && File.Exists(file));
    }

    /// <summary>
    /// Deletes the folder recursively, including any files a test wrote.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// Raises KeyDown and then KeyUp, carrying only the PhysicalKey, directly on the control inside
    /// RendererPanel.
    /// </summary>
    private static void Press(RendererWindow window, PhysicalKey key)
    {
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = key });
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyUpEvent, PhysicalKey = key });
    }
}
