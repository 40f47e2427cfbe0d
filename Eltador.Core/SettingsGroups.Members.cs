namespace Eltador.EltadorSettings;

public static partial class SettingsGroups
{
    /// <summary>The settings the visual settings window's pages edit (a preset keeps these).</summary>
    private static Type[] VisualPageSettings =>
    [
        typeof(Setting.RenderingStyle), typeof(Setting.ArtisticMode), typeof(Setting.Outlines), typeof(Setting.OutlineThickness),
        typeof(Setting.Jitter), typeof(Setting.ExtendedLines), typeof(Setting.Palette), typeof(Setting.ColorGradient),
        typeof(Setting.SurfaceDetail), typeof(Setting.BleedingColor), typeof(Setting.TransparentGlass), typeof(Setting.HatchedShadows),
        typeof(Setting.PolystyrolTransmission), typeof(Setting.LightViewAuto), typeof(Setting.LightViewMinimum), typeof(Setting.LightViewMaximum),
        typeof(Setting.ProjectionMode), typeof(Setting.AutoExposure), typeof(Setting.ExposureBrightness), typeof(Setting.FieldOfView),
        typeof(Setting.DofStrength), typeof(Setting.DofAutofocus), typeof(Setting.DofFocalPoint), typeof(Setting.RenderQuality),
        typeof(Setting.WhiteBackground), typeof(Setting.HorizonSource), typeof(Setting.HorizonRotation), typeof(Setting.SkyboxUseSunSpot),
        typeof(Setting.SkyboxNormalize), typeof(Setting.SkyboxNormalizeBrightness), typeof(Setting.MoonSize), typeof(Setting.CloudDensity),
        typeof(Setting.CloudVariety), typeof(Setting.CloudCirrusAmount), typeof(Setting.CloudContrails), typeof(Setting.CloudX), typeof(Setting.CloudY),
        typeof(Setting.GodraysDensity), typeof(Setting.FogHeight), typeof(Setting.SunPower), typeof(Setting.StarsMoonPower),
        typeof(Setting.ShadowSharpness), typeof(Setting.LightBrightness), typeof(Setting.AmbientAmount), typeof(Setting.WindIntensity),
        typeof(Setting.WindDirectionAngle), typeof(Setting.AutoContrast), typeof(Setting.TonemapHighlights), typeof(Setting.TonemapShadows),
        typeof(Setting.Saturation), typeof(Setting.ColorTemperature), typeof(Setting.MotionBlur), typeof(Setting.LensflareIntensity),
        typeof(Setting.BloomIntensity), typeof(Setting.VignetteIntensity), typeof(Setting.ChromaticAberration),
        typeof(Setting.PaperModelFilterInverted), typeof(Setting.PaperModelCategories),
    ];
}
