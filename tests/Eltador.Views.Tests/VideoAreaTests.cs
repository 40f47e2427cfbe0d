using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Eltador.Cad.Documents;
using Eltador.Cad.RenderingSync;
using Eltador.RendererApi.StandIn;
using Eltador.ViewModels;
using Eltador.ViewModels.PaperModel;
using Eltador.ViewModels.VideoRecording;
using Eltador.Views.PaperModel;
using Eltador.Views.Settings.RendererWindow;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Eltador.BasicTypes;
using Eltador.Views.VideoRecording;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The video mode and the paper model's custom selection in the renderer window.</summary>
public class VideoAreaTests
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

    [AvaloniaFact]
    public async Task TheCustomSelectionStripAppliesThePicksAndLeavesTheMode()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var state = views.Container.Resolve<IApplicationState>();
        var customization = views.Container.Resolve<PaperModelCustomizationState>();
        var selection = views.Container.Resolve<EltadorScene>().Assets.SelectedAssets;

        await state.TryEnterGuiModeAsync(GuiMode.CustomSelection);
        await WaitFor(() => window.ContextualPanel is PaperModelCustomizationContextualPanel);
        var item = new InteractiveSceneItem(7, "chair");
        selection.Add(item);
        Assert.True(PaperModelCustomizationContextualPanel.ApplyChangesCommand.CanExecute(null, window.ContextualPanel!));
        PaperModelCustomizationContextualPanel.ApplyChangesCommand.Execute(null, window.ContextualPanel!);

        await WaitFor(() => state.GuiMode == GuiMode.Idle && window.ContextualPanel is null);
        Assert.Equal([item], customization.AppliedItems);
        Assert.Empty(selection);
        await state.TryEnterGuiModeAsync(GuiMode.CustomSelection);
        Assert.Equal([item], selection);
        Assert.False(customization.HasChanges);
    }

    [AvaloniaFact]
    public async Task TheWindowSettingsPlaceTheOverlayAnchorsAndKeepCustomisingBehindTheLicence()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        await WaitForWindow<RendererWindow>();
        _ = views.Container.Resolve<SingleInstanceWindowManager<EltadorWindowSettings>>().ShowAsync();
        var settings = await WaitForWindow<EltadorWindowSettings>();
        var anchors = new List<RadioButton>();
        await WaitFor(() => (anchors = settings.GetLogicalDescendants().OfType<RadioButton>().Where(b => b.Tag is AnchorPoint).Distinct().ToList()).Count == 9);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();

        Assert.Equal(9, anchors.Select(b => (b.HorizontalAlignment, b.VerticalAlignment)).Distinct().Count());
        var bottomLeft = anchors.Single(b => (b.HorizontalAlignment, b.VerticalAlignment) == (HorizontalAlignment.Left, VerticalAlignment.Bottom));
        bottomLeft.IsChecked = true;
        Assert.Equal((int)AnchorPoint.BottomLeft, settings.CustomizationSettingsViewModel.CustomUiOverlayAnchor.ActiveValue);
        // The licence-server stand-in refuses: no commercial licence, no customising.
        Assert.False(settings.CustomizationSettingsViewModel.CustomizationEnabled);
    }

    private static void Press(RendererWindow window, PhysicalKey key) =>
        ((Control)((ContentControl)window.RendererPanel).Content!).RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = key });
}
