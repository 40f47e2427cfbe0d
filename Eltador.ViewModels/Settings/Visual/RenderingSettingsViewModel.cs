/*
 * Exposes the rendering settings and combines two of them, RenderingStyle and ArtisticMode, into
 * one RenderMode choice. A change to either setting pushes the art mode and three style flags to
 * the renderer and re-raises RenderMode, while setting RenderMode writes both settings. Other
 * handlers keep derived bindings current: the light view's minimum and maximum bound each other's
 * slider, the projection mode picks the field-of-view axis, and GUI mode changes refresh
 * IsVideoEditorOpen.
 */
using Eltador.BasicTypes;
using Eltador.EltadorSettings;
using Eltador.Renderer;
using Eltador.RendererApi;
using Eltador.ViewModels.Renderer;

namespace Eltador.ViewModels.Settings.Visual;

/// <summary>
/// The rendering page: render mode (a rendering style or an artistic mode), its options, the camera
/// and the quality.
/// </summary>
public class RenderingSettingsViewModel : VisualSettingsViewModelBase
{
    /// <summary>
    /// Fixed top of the light view maximum slider, returned by MaximumSliderMaxValue; the minimum
    /// slider is capped by the current maximum instead.
    /// </summary>
    public const double LightViewUpperLimit = 100000;

    private readonly IApplicationState _applicationState;

    public RenderingSettingsViewModel(ISettingsDataProvider settingsDataProvider, RendererSettingsSetter rendererSettingsSetter, IApplicationState applicationState)
        : base(settingsDataProvider, rendererSettingsSetter)
    {
        _applicationState = applicationState;

        RenderingStyle = Create<Setting.RenderingStyle, RenderingStyle>();
        ArtisticMode = Create<Setting.ArtisticMode, ArtMode>();
        ArtisticOutlines = Create<Setting.Outlines, ArtisticOutlines>();
        OutlineThickness = Create<Setting.OutlineThickness, double>();
        Jitter = Create<Setting.Jitter, double>();
        ExtendedLines = Create<Setting.ExtendedLines, double>();
        Palette = Create<Setting.Palette, SketchPalettes>();
        ColorGradient = Create<Setting.ColorGradient, double>();
        SurfaceDetail = Create<Setting.SurfaceDetail, double>();
        BleedingColor = Create<Setting.BleedingColor, double>();
        TransparentGlass = Create<Setting.TransparentGlass, bool>();
        HatchedShadows = Create<Setting.HatchedShadows, bool>();
        PolystyrolTransmission = Create<Setting.PolystyrolTransmission, double>();
        LightViewAuto = Create<Setting.LightViewAuto, bool>();
        LightViewMinimum = Create<Setting.LightViewMinimum, double>();
        LightViewMaximum = Create<Setting.LightViewMaximum, double>();
        ProjectionMode = Create<Setting.ProjectionMode, ProjectionModes>();
        AutoExposure = Create<Setting.AutoExposure, bool>();
        ExposureBrightness = Create<Setting.ExposureBrightness, double>();
        FieldOfView = Create<Setting.FieldOfView, double>();
        DofStrength = Create<Setting.DofStrength, double>();
        DofAutofocus = Create<Setting.DofAutofocus, bool>();
        DofFocalPoint = Create<Setting.DofFocalPoint, double>();
        RenderQuality = Create<Setting.RenderQuality, BasicTypes.RenderQuality>();

        // Setting RenderMode writes ArtisticMode first and RenderingStyle second, so each write
        // that raises a change runs OnRenderModeChanged. The first run sends the new art mode
        // together with the old style flags, and the second run sends the final state.
        RenderingStyle.PropertyChanged += (_, _) => OnRenderModeChanged();
        ArtisticMode.PropertyChanged += (_, _) => OnRenderModeChanged();
        ProjectionMode.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(FieldOfViewType));
        // Each light view bound feeds the other slider's limit: raising the minimum to 50 raises
        // MaximumSliderMinValue to 50.
        LightViewMinimum.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(MaximumSliderMinValue));
        LightViewMaximum.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(MinimumSliderMaxValue));
        // Built through WeakEventHandler.Build with this view model as owner and a delegate that
        // detaches the handler from GuiModeChanged.
        applicationState.GuiModeChanged += WeakEventHandler.Build<GuiModeChangedEventArgs>((_, _) => RaisePropertyChanged(nameof(IsVideoEditorOpen)), this,
            h => applicationState.GuiModeChanged -= h);
    }

    public ICurrentSingleSetting<RenderingStyle> RenderingStyle { get; }
    public ICurrentSingleSetting<ArtMode> ArtisticMode { get; }
    public ICurrentSingleSetting<ArtisticOutlines> ArtisticOutlines { get; }
    public ICurrentSingleSetting<double> OutlineThickness { get; }
    public ICurrentSingleSetting<double> Jitter { get; }
    public ICurrentSingleSetting<double> ExtendedLines { get; }
    public ICurrentSingleSetting<SketchPalettes> Palette { get; }
    public ICurrentSingleSetting<double> ColorGradient { get; }
    public ICurrentSingleSetting<double> SurfaceDetail { get; }
    public ICurrentSingleSetting<double> BleedingColor { get; }
    public ICurrentSingleSetting<bool> TransparentGlass { get; }
    public ICurrentSingleSetting<bool> HatchedShadows { get; }
    public ICurrentSingleSetting<double> PolystyrolTransmission { get; }
    public ICurrentSingleSetting<bool> LightViewAuto { get; }
    public ICurrentSingleSetting<double> LightViewMinimum { get; }
    public ICurrentSingleSetting<double> LightViewMaximum { get; }
    public ICurrentSingleSetting<ProjectionModes> ProjectionMode { get; }
    public ICurrentSingleSetting<bool> AutoExposure { get; }
    public ICurrentSingleSetting<double> ExposureBrightness { get; }
    public ICurrentSingleSetting<double> FieldOfView { get; }
    public ICurrentSingleSetting<double> DofStrength { get; }
    public ICurrentSingleSetting<bool> DofAutofocus { get; }
    public ICurrentSingleSetting<double> DofFocalPoint { get; }
    public ICurrentSingleSetting<BasicTypes.RenderQuality> RenderQuality { get; }

    /// <summary>The light view's minimum may not pass its maximum, nor the maximum its minimum.</summary>
    public double MinimumSliderMaxValue => LightViewMaximum.ActiveValue;
    public double MaximumSliderMinValue => LightViewMinimum.ActiveValue;
    /// <summary>
    /// A constant, so no change is ever raised for it.
    /// </summary>
    public double MaximumSliderMaxValue => LightViewUpperLimit;

    /// <summary>The video editor animates a perspective camera: the orthographic projection is not offered while it is open.</summary>
    public bool IsVideoEditorOpen => _applicationState.GuiMode == GuiMode.Video;

    /// <summary>Two-point views measure the field of view vertically, the others horizontally.</summary>
    public EltadorAPI.FovType FieldOfViewType =>
        ProjectionMode.ActiveValue == ProjectionModes.TwoPoint ? EltadorAPI.FovType.Vertical : EltadorAPI.FovType.Horizontal;

    /// <summary>The render mode the rendering style and the artistic mode make; setting it sets both.</summary>
    public RenderModes RenderMode
    {
        // The art mode wins over the style: (Polystyrol, Sketch) gives Sketch. For any other art
        // mode the style decides, with PaperModel giving White, Polystyrol giving Polystyrol and
        // Illumination giving LightView; any other pair, such as Normal with no art mode, gives
        // NoMode.
        get => (RenderingStyle.ActiveValue, ArtisticMode.ActiveValue) switch
        {
            (_, ArtMode.Sketch) => RenderModes.Sketch,
            (_, ArtMode.Watercolor) => RenderModes.Watercolor,
            (BasicTypes.RenderingStyle.PaperModel, _) => RenderModes.White,
            (BasicTypes.RenderingStyle.Polystyrol, _) => RenderModes.Polystyrol,
            (BasicTypes.RenderingStyle.Illumination, _) => RenderModes.LightView,
            _ => RenderModes.NoMode,
        };
        set
        {
            // A locked rendering style blocks the whole setter, art mode included; an unchanged
            // mode returns before anything is written, so no renderer values are sent again.
            if (RenderingStyle.IsLocked || value == RenderMode)
            {
                return;
            }
            // Art modes reset the style: setting Sketch from White gives ArtMode.Sketch with style
            // Normal, and setting LightView from Sketch gives ArtMode.None with style
            // Illumination. NoMode maps to no art mode and the Normal style.
            ArtisticMode.ActiveValue = value switch
            {
                RenderModes.Sketch => ArtMode.Sketch,
                RenderModes.Watercolor => ArtMode.Watercolor,
                _ => ArtMode.None,
            };
            RenderingStyle.ActiveValue = value switch
            {
                RenderModes.White => BasicTypes.RenderingStyle.PaperModel,
                RenderModes.Polystyrol => BasicTypes.RenderingStyle.Polystyrol,
                RenderModes.LightView => BasicTypes.RenderingStyle.Illumination,
                _ => BasicTypes.RenderingStyle.Normal,
            };
        }
    }

    private void OnRenderModeChanged()
    {
        var style = RenderingStyle.ActiveValue;
        // The art mode is sent as it is; the three style flags are booleans, at most one of them
        // true, and all false for the Normal style.
        SetRendererValue("am_mode", ArtisticMode.ActiveValue);
        SetRendererValue("r_lightview", style == BasicTypes.RenderingStyle.Illumination);
        SetRendererValue("r_polystyrolMode", style == BasicTypes.RenderingStyle.Polystyrol);
        SetRendererValue("r_paperModelMode", style == BasicTypes.RenderingStyle.PaperModel);
        // Raised after the renderer values are sent, so RenderMode reflects both settings
        // whichever one changed.
        RaisePropertyChanged(nameof(RenderMode));
    }
}
