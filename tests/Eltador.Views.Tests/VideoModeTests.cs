using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Eltador.Cad.Documents;
using Eltador.Cad.RenderingSync;
using Eltador.RendererApi.StandIn;
using Eltador.ViewModels;
using Eltador.ViewModels.VideoRecording;
using Eltador.Views.VideoRecording;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The video mode of the renderer window.</summary>
public class VideoModeTests
{
    [AvaloniaFact]
    public async Task TheVKeyOpensThePathEditorAndAKeyframeRecordsTheCamera()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true });
        await using var views = await StartAsync(null, document);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        await WaitFor(() => views.Container.Resolve<EltadorInstance>().IsRunning);

        Press(window, PhysicalKey.V);
        await WaitFor(() => window.SidePanel is VideoEditPanel && window.ContextualPanel is VideoTimelinePanel);
        Assert.Equal(GuiMode.Video, views.Container.Resolve<IApplicationState>().GuiMode);

        Press(window, PhysicalKey.K);
        var viewModel = views.Container.Resolve<VideoEditorViewModel>();
        await WaitFor(() => viewModel.Keyframes.Count == 1);
        Assert.Equal(views.Container.Resolve<RendererCamera>().Current, viewModel.Keyframes[0].Camera);
        var path = views.Container.Resolve<VideoCaptureState>().ActiveVideoPath!;
        Assert.Equal((1, VideoPathState.Modified), (path.KeyframeCount, path.State));
        Assert.True(((VideoEditPanel)window.SidePanel!).SavePromptRequired);
    }

    private static void Press(RendererWindow window, PhysicalKey key) =>
        ((Control)((ContentControl)window.RendererPanel).Content!).RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = key });
}
