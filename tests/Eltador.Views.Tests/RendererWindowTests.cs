/*
 * Checks the renderer window that the start-renderer request opens. The tests cover a window
 * wrapping a running renderer and a connected session, a declined licence agreement that stops the
 * start, and GUI modes switching by key, by tab and back to Idle. RegisterPanels maps the Bim and
 * Video modes to the nested SidePanel and Strip controls, so each mode shows up in the window's
 * SidePanel and ContextualPanel. Press raises key down and key up on the renderer surface.
 * SidePanel records the keys it is offered, claims one chosen key and answers save prompts with a
 * set result, which shows the panel is asked first and can keep a mode.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Eltador.AvaloniaTheme;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Remote;
using Eltador.Core;
using Eltador.RendererApi;
using Eltador.RendererApi.StandIn;
using Avalonia.Threading;
using Eltador.ViewModels;
using Eltador.ViewModels.Licensing;
using Eltador.Views.Licensing;
using Eltador.Core.Logging;
using Eltador.Views.RendererInput;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The renderer window the start-renderer request opens, and its GUI modes.</summary>
public class RendererWindowTests
{
    [AvaloniaFact]
    public async Task StartRendererOpensTheWindowOverTheRunningRenderer()
    {
        var consumer = new RemoteCadConsumer([FakeCad.Create<ILiveViewport>()], new EmptyLogger());
        await using var views = await StartAsync(b => { RegisterPanels(b); b.RegisterInstance(consumer); });
        // Connect needs views.Cad, so it follows StartAsync; the consumer's Session later serves
        // as the sign that a live session was opened.
        consumer.Connect(views.Cad);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();

        var renderer = views.Container.Resolve<EltadorInstance>();
        // WaitFor polls because the renderer and the session both start asynchronously, and both
        // are needed before the window is checked.
        await WaitFor(() => renderer.IsRunning && consumer.Session is not null);
        Assert.Same(window, views.Container.Resolve<IRendererWindow>());
        // The renderer panel's content must be a RendererSurface; Press relies on this when it
        // raises keys on that content.
        Assert.IsType<RendererSurface>(((ContentControl)window.RendererPanel).Content);
        var tabs = Tabs(window).Select(t => ((GuiMode)t.Tag!).ToString()).ToList();
        // The test's modes in the strip's order, among the modes the areas register.
        Assert.Equal(["Bim", "Video"], tabs.Where(m => m is "Bim" or "Video"));

        window.Close();
        // Closing the window is expected to stop the renderer.
        await WaitFor(() => !renderer.IsRunning);
    }

    [AvaloniaFact]
    public async Task ADeclinedLicenceAgreementLeavesTheRendererStopped()
    {
        var log = new Log();
        var consumer = new RemoteCadConsumer([FakeCad.Create<ILiveViewport>()], new EmptyLogger());
        await using var views = await StartAsync(b =>
        {
            // IsLicenseAccepted is false, so starting the renderer shows the
            // LicenseAcceptanceWindow, which the test then cancels.
            b.RegisterInstance(FakeCad.Create<ILicenseAcceptanceProvider>(new() { ["IsLicenseAccepted"] = false }));
            // The Log class below keeps each message, so the request's failure can be awaited by
            // its text.
            b.RegisterInstance(log).As<ILogger>();
            b.RegisterInstance(consumer);
        });
        consumer.Connect(views.Cad);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        LicenseAcceptanceWindow.CancelCommand.Execute(null, await WaitForWindow<LicenseAcceptanceWindow>());

        // The failure message is matched by its prefix only, so any text logged after it is not
        // checked.
        await WaitFor(() => log.Any(m => m.StartsWith("The Start renderer request failed.")));
        Assert.False(views.Container.Resolve<EltadorInstance>().IsRunning);
        // No live session: the model was not exported to the renderer.
        Assert.Null(consumer.Session);
        // The single-instance manager holds no renderer window, so the decline left no window
        // open.
        Assert.Null(views.Container.Resolve<SingleInstanceWindowManager<RendererWindow>>().CurrentWindow);
    }

    [AvaloniaFact]
    public async Task ModesSwitchByKeyAndByTabWithTheirPanels()
    {
        await using var views = await StartAsync(RegisterPanels);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var state = views.Container.Resolve<IApplicationState>();

        // B is expected to enter Bim, and the panels appear asynchronously, hence the wait.
        Press(window, PhysicalKey.B);
        await WaitFor(() => window.SidePanel is SidePanel);
        Assert.Equal(GuiMode.Bim, state.GuiMode);
        // Bim is registered with a null contextual panel type, so it shows no contextual panel.
        Assert.Null(window.ContextualPanel);
        Assert.Equal(GuiMode.Bim, ((TabStripItem)window.FindControl<ModeTabStrip>("ModeBar")!.SelectedItem!).Tag);

        // Selecting the Video tab switches the mode as a key does; Video keeps a SidePanel and
        // adds a Strip as its contextual panel.
        Tabs(window).Single(t => Equals(t.Tag, GuiMode.Video)).IsSelected = true;
        await WaitFor(() => window.ContextualPanel is Strip);
        Assert.Equal(GuiMode.Video, state.GuiMode);
        Assert.IsType<SidePanel>(window.SidePanel);

        // Escape returns to Idle and removes both panels.
        Press(window, PhysicalKey.Escape);
        await WaitFor(() => window.SidePanel is null && window.ContextualPanel is null);
        Assert.Equal(GuiMode.Idle, state.GuiMode);

        // A key of a mode that is not available now does nothing.
        state.SetGuiModeAvailability(GuiMode.LightManagement, false);
        Press(window, KeyInputMap.LightManagementKey);
        // RunJobs drains queued dispatcher work, so the Idle assert would see any mode change the
        // key had caused.
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(GuiMode.Idle, state.GuiMode);
    }

    [AvaloniaFact]
    public async Task TheSidePanelTakesItsKeysFirstAndItsUnsavedWorkCanKeepTheMode()
    {
        await using var views = await StartAsync(RegisterPanels);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var state = views.Container.Resolve<IApplicationState>();
        Press(window, PhysicalKey.B);
        await WaitFor(() => window.SidePanel is SidePanel);
        var panel = (SidePanel)window.SidePanel!;

        // The panel claims V, so the window does not act on that key: the mode stays Bim, and Keys
        // shows that the panel received it.
        panel.HandledKey = PhysicalKey.V;
        Press(window, PhysicalKey.V);
        await WaitFor(() => panel.Keys.Contains(PhysicalKey.V));
        Assert.Equal(GuiMode.Bim, state.GuiMode);

        // With Cancel as the answer, Escape triggers one prompt about unsaved work, and the mode
        // is kept.
        panel.Answer = DialogResult.Cancel;
        Press(window, PhysicalKey.Escape);
        await WaitFor(() => panel.Prompts == 1);
        // Work queued after the prompt runs here before the mode is checked.
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(GuiMode.Bim, state.GuiMode);

        // With Ok as the answer, pressing B again leaves Bim for Idle after a second prompt, and
        // the side panel is removed.
        panel.Answer = DialogResult.Ok;
        Press(window, PhysicalKey.B);
        await WaitFor(() => state.GuiMode == GuiMode.Idle);
        Assert.Equal(2, panel.Prompts);
        Assert.Null(window.SidePanel);
    }

    private static void RegisterPanels(ContainerBuilder builder)
    {
        // Each RendererModePanels pairs a mode with a side panel type and an optional contextual
        // panel type.
        builder.RegisterInstance(new RendererModePanels(GuiMode.Bim, typeof(SidePanel), null));
        builder.RegisterInstance(new RendererModePanels(GuiMode.Video, typeof(SidePanel), typeof(Strip)));
        // The panel types are registered so that the container can resolve them when a mode shows
        // them.
        builder.RegisterType<SidePanel>();
        builder.RegisterType<Strip>();
    }

    /// <summary>
    /// Tabs come from the ModeBar strip's logical children, and each tab's Tag holds its GuiMode.
    /// </summary>
    private static IEnumerable<TabStripItem> Tabs(RendererWindow window) =>
        window.FindControl<ModeTabStrip>("ModeBar")!.GetLogicalChildren().OfType<TabStripItem>();

    /// <summary>A key pressed on the renderer's surface, which the renderer hands to its key subscribers.</summary>
    private static void Press(RendererWindow window, PhysicalKey key)
    {
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        // Both a key down and a key up are raised, so the key ends up released after each press.
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = key });
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyUpEvent, PhysicalKey = key });
    }

    /// <summary>A side panel as the modes' panels are: it takes some keys, and may hold unsaved work.</summary>
    public class SidePanel : UserControl, IKeyInput, IPromptSave
    {
        /// <summary>
        /// The one key that TryHandleInput reports as handled; null claims none.
        /// </summary>
        public PhysicalKey? HandledKey { get; set; }
        public List<PhysicalKey> Keys { get; } = [];
        public DialogResult Answer { get; set; } = DialogResult.Ok;
        public int Prompts { get; private set; }

        /// <summary>
        /// Always true, so this panel always reports that a save prompt is needed.
        /// </summary>
        public bool SavePromptRequired => true;

        /// <summary>
        /// Records every key it is offered and returns true only for HandledKey.
        /// </summary>
        public bool TryHandleInput(PhysicalKey key)
        {
            Keys.Add(key);
            return key == HandledKey;
        }

        /// <summary>
        /// Counts each prompt and returns Answer at once as a completed task, whatever the value of
        /// cancellable.
        /// </summary>
        public Task<DialogResult> PromptForUnsavedChangesAsync(bool cancellable)
        {
            Prompts++;
            return Task.FromResult(Answer);
        }
    }

    public class Strip : UserControl;

    /// <summary>
    /// Adds each logged message to the list and ignores its level, so a test can search the
    /// messages.
    /// </summary>
    private sealed class Log : List<string>, ILogger
    {
        void ILogger.Log(LogLevel level, string message) => Add(message);
    }
}
