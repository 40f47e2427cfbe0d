/*
 * Exposes the sky page's settings as fourteen handles. Each handle is built once in the
 * constructor through the base class's Create. Create ties the handle to the current settings data
 * and forwards every change of its active value to the renderer. No renderer name is passed, so
 * each value goes out under its setting type's own name.
 */
using Eltador.EltadorSettings;
using Eltador.Renderer;

namespace Eltador.ViewModels.Settings.Visual;

/// <summary>The sky page: background, horizon (clear sky, a skybox file or one of the renderer's horizons), moon and clouds.</summary>
public class SkySettingsViewModel : VisualSettingsViewModelBase
{
    /// <summary>The renderer's own horizons, by id (the converter looks up their names); the renderer here ships none.</summary>
    public static IReadOnlyList<string> HorizonSources { get; } = [];

    public SkySettingsViewModel(ISettingsDataProvider settingsDataProvider, RendererSettingsSetter rendererSettingsSetter)
        : base(settingsDataProvider, rendererSettingsSetter)
    {
        // The base constructor has already set SettingsData, which Create needs. With no renderer
        // name given, a change of WhiteBackground reaches the renderer under the name
        // "WhiteBackground", and likewise for the others.
        WhiteBackground = Create<Setting.WhiteBackground, bool>();
        // Kept as a plain string id. HorizonSources holds no ids, so none of the renderer's
        // horizons can be picked from that list.
        HorizonSource = Create<Setting.HorizonSource, string>();
        HorizonRotation = Create<Setting.HorizonRotation, double>();
        SkyboxFile = Create<Setting.SkyboxFile, string>();
        SkyboxUseSunSpot = Create<Setting.SkyboxUseSunSpot, bool>();
        SkyboxNormalize = Create<Setting.SkyboxNormalize, bool>();
        SkyboxNormalizeBrightness = Create<Setting.SkyboxNormalizeBrightness, double>();
        MoonSize = Create<Setting.MoonSize, double>();
        CloudDensity = Create<Setting.CloudDensity, double>();
        CloudVariety = Create<Setting.CloudVariety, double>();
        CloudCirrusAmount = Create<Setting.CloudCirrusAmount, double>();
        CloudContrails = Create<Setting.CloudContrails, double>();
        CloudX = Create<Setting.CloudX, double>();
        CloudY = Create<Setting.CloudY, double>();
    }

    /// <summary>
    /// Get-only: each handle is assigned once in the constructor and never replaced, so bindings
    /// and the renderer forwarding stay attached to the same object.
    /// </summary>
    public ICurrentSingleSetting<bool> WhiteBackground { get; }
    public ICurrentSingleSetting<string> HorizonSource { get; }
    public ICurrentSingleSetting<double> HorizonRotation { get; }
    public ICurrentSingleSetting<string> SkyboxFile { get; }
    public ICurrentSingleSetting<bool> SkyboxUseSunSpot { get; }
    public ICurrentSingleSetting<bool> SkyboxNormalize { get; }
    public ICurrentSingleSetting<double> SkyboxNormalizeBrightness { get; }
    public ICurrentSingleSetting<double> MoonSize { get; }
    public ICurrentSingleSetting<double> CloudDensity { get; }
    public ICurrentSingleSetting<double> CloudVariety { get; }
    public ICurrentSingleSetting<double> CloudCirrusAmount { get; }
    public ICurrentSingleSetting<double> CloudContrails { get; }
    public ICurrentSingleSetting<double> CloudX { get; }
    public ICurrentSingleSetting<double> CloudY { get; }
}
