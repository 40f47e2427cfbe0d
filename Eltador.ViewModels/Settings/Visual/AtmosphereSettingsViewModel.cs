/*
 * Holds the nine atmosphere settings, each made in the constructor by the base class's Create from
 * its setting type and value type; all nine hold doubles. The class adds no logic of its own, and
 * the base class receives the settings provider and renderer setter unchanged.
 */
using Eltador.EltadorSettings;
using Eltador.Renderer;

namespace Eltador.ViewModels.Settings.Visual;

/// <summary>The atmosphere page: fog, illumination and wind.</summary>
public class AtmosphereSettingsViewModel : VisualSettingsViewModelBase
{
    public AtmosphereSettingsViewModel(ISettingsDataProvider settingsDataProvider, RendererSettingsSetter rendererSettingsSetter)
        : base(settingsDataProvider, rendererSettingsSetter)
    {
        // Each property is get-only, so the object created here is kept for the view model's
        // lifetime and bindings can hold on to it.
        GodraysDensity = Create<Setting.GodraysDensity, double>();
        FogHeight = Create<Setting.FogHeight, double>();
        SunPower = Create<Setting.SunPower, double>();
        StarsMoonPower = Create<Setting.StarsMoonPower, double>();
        ShadowSharpness = Create<Setting.ShadowSharpness, double>();
        LightBrightness = Create<Setting.LightBrightness, double>();
        AmbientAmount = Create<Setting.AmbientAmount, double>();
        WindIntensity = Create<Setting.WindIntensity, double>();
        WindDirectionAngle = Create<Setting.WindDirectionAngle, double>();
    }

    public ICurrentSingleSetting<double> GodraysDensity { get; }
    public ICurrentSingleSetting<double> FogHeight { get; }
    public ICurrentSingleSetting<double> SunPower { get; }
    public ICurrentSingleSetting<double> StarsMoonPower { get; }
    public ICurrentSingleSetting<double> ShadowSharpness { get; }
    public ICurrentSingleSetting<double> LightBrightness { get; }
    public ICurrentSingleSetting<double> AmbientAmount { get; }
    public ICurrentSingleSetting<double> WindIntensity { get; }
    public ICurrentSingleSetting<double> WindDirectionAngle { get; }
}
