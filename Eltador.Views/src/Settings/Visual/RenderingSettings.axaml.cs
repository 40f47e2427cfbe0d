/*
 * Code-behind for a rendering settings panel. It resolves the HMD state, CAD environment, shell
 * executor and settings provider from AvaloniaContext, then builds the render mode list. Sketch
 * and Watercolor stay disabled while an HMD is on or stereo mode is not None. It builds a tooltip
 * describing each available mode from localized resources and shows the paper model panel only for
 * the PaperModel rendering style. Weak subscriptions to setting and HMD changes keep these states
 * current, and a routed help command opens rendering quality docs for the host CAD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.BasicTypes;
using Eltador.Cad;
using static Eltador.EltadorSettings.Setting;
using Eltador.Hmd;
using Eltador.Localization;
using Eltador.RendererApi;
using Eltador.Threading;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.Settings.Visual;
using Eltador.Views.Settings.Visual;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Autofac;
using Eltador.EltadorSettings;

namespace Eltador.Views.Settings.Visual;

public partial class RenderingSettings : UserControl
{
    /// <summary>
    /// Unit labels put the degree sign before the localized horizontal or vertical field-of-view
    /// name in parentheses.
    /// </summary>
    public static readonly string HorizontalFovUnit = $"° ({VisualSettings.Rendering_FieldOfView_Horizontal_Name})";
    public static readonly string VerticalFovUnit = $"° ({VisualSettings.Rendering_FieldOfView_Vertical_Name})";
    public static readonly EltadorAPI.FovType VerticalFov = EltadorAPI.FovType.Vertical;

    public static readonly RoutedCommand RenderingQualityHelpCommand = new("RenderingQualityHelpCommand");

    /// <summary>
    /// These lists are read once at type initialization, while SketchPalettes and ArtisticOutlines
    /// below call Enum.GetValues on every access.
    /// </summary>
    public static readonly IEnumerable<BasicTypes.RenderQuality> RenderQualities = Enum.GetValues<BasicTypes.RenderQuality>();
    public static readonly IEnumerable<BasicTypes.ProjectionModes> ProjectionModes = Enum.GetValues<BasicTypes.ProjectionModes>();

    public static IEnumerable<SketchPalettes> SketchPalettes => Enum.GetValues<SketchPalettes>();
    public static IEnumerable<ArtisticOutlines> ArtisticOutlines => Enum.GetValues<ArtisticOutlines>();

    private readonly IHmdState _hmdState;
    private readonly ICadEnvironment _cadEnvironment;
    private readonly ShellExecutor _shellExecutor;
    private readonly ISetting<EltadorSettings.Setting.StereoMode> _stereoModeSetting;
    private readonly ISetting<EltadorSettings.Setting.RenderingStyle> _renderingStyleSetting;

    public IReadOnlyList<RenderModeViewModel> RenderModes { get; }

    public TextBlock RenderModesTooltip { get; }

    /// <summary>
    /// Handlers can fire off the UI thread, so this reposts itself to the dispatcher before
    /// touching view models. A null FeatureFlag counts as enabled.
    /// </summary>
    private void UpdateArtisticRenderModesState()
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.InvokeAsync(UpdateArtisticRenderModesState);
            return;
        }

        // For example, with the HMD off but a non-None stereo mode, this is false, so Sketch and
        // Watercolor are disabled while White, Polystyrol, LightView and NoMode follow only their
        // flags.
        var enableArtisticModes = !_hmdState.IsEnabled && _stereoModeSetting.Value.Value == BasicTypes.StereoMode.None;
        foreach (var renderMode in RenderModes)
            renderMode.IsEnabled = (renderMode.FeatureFlag?.IsEnabled ?? true) &&
                                   (renderMode.Mode is not (ViewModels.Renderer.RenderModes.Watercolor or ViewModels.Renderer.RenderModes.Sketch) ||
                                    enableArtisticModes);
    }

    /// <summary>
    /// Builds one inline group per mode: a bold localized name followed by ": ", the help text, and
    /// a line break.
    /// </summary>
    private TextBlock BuildRenderModesTooltip()
    {
        var tooltip = new TextBlock();

        // Create a list of render modes that are not NoMode and have their feature flag enabled
        var availableModes = RenderModes
            .Where(vm => vm.FeatureFlag?.IsEnabled ?? true) // Check if FeatureFlag is enabled or default to true
            .Select(vm => vm.Mode)
            .Where(mode => mode != ViewModels.Renderer.RenderModes.NoMode) // Exclude NoMode
            .ToList(); // Store them in a list

        for (var i = 0; i < availableModes.Count; i++)
        {
            var mode = availableModes[i];

            // Resource keys use the enum name with underscores removed, giving keys such as
            // Rendering.{name}.Name and Rendering.{name}.HelpText.
            var modeName = mode.ToString().Replace("_", "");
            tooltip.Inlines.Add(new Span
            {
                FontWeight = FontWeight.Bold,
                Inlines =
                {
                    new Run
                    {
                        Text = VisualSettings.ResourceManager.GetString($"Rendering.{modeName}.Name",
                            System.Globalization.CultureInfo.CurrentCulture)
                    },
                    ": "
                }
            });

            var textKey = $"Rendering.{modeName}.HelpText";
            // On macOS the two artistic modes read a separate ".Mac" help text key.
            if ((mode == ViewModels.Renderer.RenderModes.Sketch || mode == ViewModels.Renderer.RenderModes.Watercolor) && OperatingSystem.IsMacOS())
            {
                textKey += ".Mac";
            }

            tooltip.Inlines.Add(new Run
            {
                Text = VisualSettings.ResourceManager.GetString(textKey,
                    System.Globalization.CultureInfo.CurrentCulture)
            });

            tooltip.Inlines.Add(new LineBreak());
        }

        // Remove the last LineBreak added (after the last mode)
        tooltip.Inlines.RemoveAt(tooltip.Inlines.Count - 1);

        return tooltip;
    }

    /// <summary>
    /// Reposts to the UI thread like UpdateArtisticRenderModesState, because SettingChanged may be
    /// raised on another thread.
    /// </summary>
    private void UpdatePaperModelSettingsSettingsVisibility()
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.InvokeAsync(UpdatePaperModelSettingsSettingsVisibility);
            return;
        }

        PaperModelSettings.IsVisible = _renderingStyleSetting.Value.Value == BasicTypes.RenderingStyle.PaperModel;
    }

    /// <summary>
    /// Order matters: RenderModes must exist before the enable pass and tooltip build, and
    /// PaperModelSettings is first touched only after InitializeComponent.
    /// </summary>
    public RenderingSettings()
    {
        AvaloniaContext.Current.Resolve(out _hmdState);
        AvaloniaContext.Current.Resolve(out _cadEnvironment);
        AvaloniaContext.Current.Resolve(out _shellExecutor);

        AvaloniaContext.Current.Resolve(out ISettingsDataProvider settingsDataProvider);
        RenderModes =
        [
            new RenderModeViewModel(ViewModels.Renderer.RenderModes.NoMode, VisualSettings.Rendering_NoMode_Name),
            new RenderModeViewModel(ViewModels.Renderer.RenderModes.White, VisualSettings.Rendering_White_Name),
            new RenderModeViewModel(ViewModels.Renderer.RenderModes.Polystyrol, VisualSettings.Rendering_Polystyrol_Name),
            new RenderModeViewModel(ViewModels.Renderer.RenderModes.LightView, VisualSettings.Rendering_LightView_Name),
            new RenderModeViewModel(ViewModels.Renderer.RenderModes.Sketch, VisualSettings.Rendering_Sketch_Name),
            new RenderModeViewModel(ViewModels.Renderer.RenderModes.Watercolor, VisualSettings.Rendering_Watercolor_Name),
        ];
        _stereoModeSetting = settingsDataProvider.CurrentSettingsData.GetSetting<EltadorSettings.Setting.StereoMode>();
        // Weak subscriptions let the control be collected while the settings and HMD state live
        // on. The stereo handler reacts only to its Value property, while the HMD handler reacts
        // to any property change.
        PropertyChangedWeakEventManager.AddHandler(_stereoModeSetting, (_, _) => UpdateArtisticRenderModesState(), this, "Value");
        PropertyChangedWeakEventManager.AddHandler(_hmdState, (_, _) => UpdateArtisticRenderModesState(), this);
        _renderingStyleSetting = settingsDataProvider.CurrentSettingsData.GetSetting<EltadorSettings.Setting.RenderingStyle>();

        UpdateArtisticRenderModesState();

        // Built once here, so later feature flag changes do not alter the tooltip text.
        RenderModesTooltip = BuildRenderModesTooltip();

        InitializeComponent();

        // The weak wrapper receives the unsubscribe lambda so it can detach itself from
        // SettingChanged.
        settingsDataProvider.CurrentSettingsData.SettingChanged += WeakEventHandler.Build<SettingChangedEventArgs>(OnSettingChanged, this,
            h => settingsDataProvider.CurrentSettingsData.SettingChanged -= h);
        UpdatePaperModelSettingsSettingsVisibility();
    }

    private void OnSettingChanged(object? sender, SettingChangedEventArgs e)
    {
        // A RenderQuality change forces routed commands to re-query CanExecute, which refreshes
        // the help command's enabled state.
        if (e.SettingType == typeof(EltadorSettings.Setting.RenderQuality))
        {
            RoutedCommand.InvalidateRequerySuggested();
        }
        else if (e.SettingType == typeof(EltadorSettings.Setting.RenderingStyle))
        {
            UpdatePaperModelSettingsSettingsVisibility();
        }
    }

    /// <summary>
    /// The help is offered only when the DataContext is a RenderingSettingsViewModel whose active
    /// render quality is GPU or CPU.
    /// </summary>
    private void RenderingQualityHelpCommand_CanExecute(object? sender, CanExecuteRoutedEventArgs e) =>
        e.CanExecute = DataContext is RenderingSettingsViewModel renderingSettings &&
                       (renderingSettings.RenderQuality.ActiveValue == Eltador.BasicTypes.RenderQuality.GPU ||
                        renderingSettings.RenderQuality.ActiveValue == Eltador.BasicTypes.RenderQuality.CPU);

    private void RenderingQualityHelpCommand_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        // The link depends on the host CAD, and marking the event handled stops further routing.
        _shellExecutor.Execute(ExternalLinks.DocsRenderingQualityInEltador(_cadEnvironment.HostCad));
        e.Handled = true;
    }
}
