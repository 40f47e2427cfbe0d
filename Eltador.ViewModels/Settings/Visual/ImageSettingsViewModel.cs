/*
 * Holds the ten image settings, each created once in the constructor by the base class's Create
 * from its setting type and value type; AutoContrast is the only switch, and the other nine hold
 * doubles. The constructor hands the settings provider and renderer setter to the base class
 * unchanged and adds no other logic.
 */
using Eltador.EltadorSettings;
using Eltador.Renderer;

namespace Eltador.ViewModels.Settings.Visual;

/// <summary>The image page: corrections and lens effects.</summary>
public class ImageSettingsViewModel : VisualSettingsViewModelBase
{
    public ImageSettingsViewModel(ISettingsDataProvider settingsDataProvider, RendererSettingsSetter rendererSettingsSetter)
        : base(settingsDataProvider, rendererSettingsSetter)
    {
        // Get-only properties: each setting object made here is kept for the view model's
        // lifetime.
        AutoContrast = Create<Setting.AutoContrast, bool>();
        TonemapHighlights = Create<Setting.TonemapHighlights, double>();
        TonemapShadows = Create<Setting.TonemapShadows, double>();
        Saturation = Create<Setting.Saturation, double>();
        ColorTemperature = Create<Setting.ColorTemperature, double>();
        MotionBlur = Create<Setting.MotionBlur, double>();
        LensflareIntensity = Create<Setting.LensflareIntensity, double>();
        BloomIntensity = Create<Setting.BloomIntensity, double>();
        VignetteIntensity = Create<Setting.VignetteIntensity, double>();
        ChromaticAberration = Create<Setting.ChromaticAberration, double>();
    }

    public ICurrentSingleSetting<bool> AutoContrast { get; }
    public ICurrentSingleSetting<double> TonemapHighlights { get; }
    public ICurrentSingleSetting<double> TonemapShadows { get; }
    public ICurrentSingleSetting<double> Saturation { get; }
    public ICurrentSingleSetting<double> ColorTemperature { get; }
    public ICurrentSingleSetting<double> MotionBlur { get; }
    public ICurrentSingleSetting<double> LensflareIntensity { get; }
    public ICurrentSingleSetting<double> BloomIntensity { get; }
    public ICurrentSingleSetting<double> VignetteIntensity { get; }
    public ICurrentSingleSetting<double> ChromaticAberration { get; }
}
