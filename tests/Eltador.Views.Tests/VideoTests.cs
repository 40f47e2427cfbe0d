using Autofac;
using Eltador.Cad.Documents;
using Eltador.Core;
using Eltador.FileSystem;
using Eltador.License;
using Eltador.Renderer;
using Eltador.RendererApi.StandIn;
using Eltador.VideoRecording;
using Eltador.ViewModels;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.WorldTransfer;
using Eltador.Views.VideoRecording;

namespace Eltador.Views.Tests;

/// <summary>The video mode's path files and export, over the renderer stand-in.</summary>
public sealed class VideoTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("video-tests").FullName;
    private readonly EltadorInstance _instance = new();
    private readonly VideoPathEditor _editor = new();
    private readonly ApiCaptureState _apiCaptureState = new();
    private readonly ICadDocument _document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House" });
    private readonly ApplicationState _applicationState = new(new ContainerBuilder().Build());
    private readonly Eltador.ViewModels.ProjectSettings _projectSettings = new();
    private readonly VideoCaptureState _captureState;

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
        var viewModel = new ViewModels.VideoRecording.VideoEditorViewModel(_editor);
        viewModel.AppendKeyframe();
        viewModel.AppendKeyframe();
        viewModel.AppendKeyframe();
        viewModel.PathLength = TimeSpan.FromSeconds(20);
        viewModel.KeyframeViewModel!.OverrideTimeOfDay = true;
        viewModel.SelectedKeyframe = viewModel.Keyframes[1];
        viewModel.KeyframeViewModel!.Timestamp = TimeSpan.FromSeconds(4);
        Assert.Equal(VideoPathState.Modified, _captureState.ActiveVideoPath!.State);
        var saved = _editor.GetVideoPath();

        var files = new VideoPathFileManager(_captureState, new NativeFileSystemProvider(new EmptyLogger()), _projectSettings, _applicationState);
        var file = Path.Combine(_folder, "Eltador_VideoPath.xml");
        files.SavePath(_document, file);
        Assert.Equal(VideoPathState.Clean, _captureState.ActiveVideoPath.State);
        viewModel.CreateNewPath();
        Assert.Empty(viewModel.Keyframes);

        files.LoadPath(_document, file);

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
        _applicationState.TryEnterGuiModeAsync(GuiMode.Visualization).Wait();
        var file = Path.Combine(_folder, "notes.xml");
        File.WriteAllText(file, "<Notes />");
        var files = new VideoPathFileManager(_captureState, new NativeFileSystemProvider(new EmptyLogger()), _projectSettings, _applicationState);

        var error = Assert.Throws<InvalidOperationException>(() => files.LoadPath(_document, file));

        Assert.Contains("notes.xml", error.Message);
        Assert.False(_captureState.VideoPaths.ContainsKey(_document));
    }

    [Fact]
    public async Task VideoExportIsRefusedWithoutAVideoLicence()
    {
        _editor.InsertKeyframe(0);
        _editor.InsertKeyframe(1);
        var refusingLicence = FakeCad.Create<ILicenseLogic>(new() { ["IsFeatureVideoAvailable"] = false });
        var liveUpdates = new LiveUpdatesState();
        var exporter = new VideoExporter(_instance, refusingLicence, _captureState, _applicationState, _projectSettings, liveUpdates);

        Assert.False(exporter.CanExport());
        await Assert.ThrowsAsync<EltadorLicenseInvalidException>(() =>
            exporter.ExportVideoAsync(Path.Combine(_folder, "movie.png"), new Progress.ProgressInfo()));

        Assert.Empty(Directory.GetFiles(_folder));
        Assert.True(_captureState.IsAvailable);
        Assert.False(liveUpdates.IsBlocked);
    }

    public void Dispose() => Directory.Delete(_folder, true);
}
