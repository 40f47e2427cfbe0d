using Eltador.BasicTypes;

namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Visual: rendering style and artistic modes
    public record StereoMode(BasicTypes.StereoMode Value = BasicTypes.StereoMode.None);
    public record Outlines(BasicTypes.ArtisticOutlines Value = BasicTypes.ArtisticOutlines.Normal);
    public record OutlineThickness(double Value = 50);
    public record Jitter(double Value = 50);
    public record ExtendedLines(double Value = 50);
    public record Palette(SketchPalettes Value = SketchPalettes.BlackAndWhite);
    public record ColorGradient(double Value = 50);
    public record SurfaceDetail(double Value = 50);
    public record BleedingColor(double Value = 50);
    public record TransparentGlass(bool Value = true);
    public record HatchedShadows(bool Value = false);
    public record PolystyrolTransmission(double Value = 50);
    public record LightViewAuto(bool Value = true);
    public record LightViewMinimum(double Value = 10);
    public record LightViewMaximum(double Value = 1000);

    // Visual: camera
    public record AutoExposure(bool Value = true);
    public record ExposureBrightness(double Value = 100);
    public record FieldOfView(double Value = 60);
    public record DofStrength(double Value = 0);
    public record DofAutofocus(bool Value = true);
    public record DofFocalPoint(double Value = 10);

    // Visual: sky
    public record WhiteBackground(bool Value = false);
    public record HorizonSource(string Value = "[Clear]");
    public record HorizonRotation(double Value = 0);
    public record SkyboxUseSunSpot(bool Value = true);
    public record SkyboxNormalize(bool Value = false);
    public record SkyboxNormalizeBrightness(double Value = 10000);
    public record MoonSize(double Value = 100);
    public record CloudDensity(double Value = 50);
    public record CloudVariety(double Value = 50);
    public record CloudCirrusAmount(double Value = 50);
    public record CloudContrails(double Value = 0);
    public record CloudX(double Value = 0);
    public record CloudY(double Value = 0);
    public record CustomLoadingScreenFile(string Value = "");

    // Visual: atmosphere
    public record GodraysDensity(double Value = 0);
    public record FogHeight(double Value = 100);
    public record SunPower(double Value = 100);
    public record StarsMoonPower(double Value = 100);
    public record ShadowSharpness(double Value = 50);
    public record LightBrightness(double Value = 100);
    public record AmbientAmount(double Value = 50);
    public record WindIntensity(double Value = 20);
    public record WindDirectionAngle(double Value = 0);

    // Visual: image
    public record AutoContrast(bool Value = true);
    public record TonemapHighlights(double Value = 0);
    public record TonemapShadows(double Value = 0);
    public record Saturation(double Value = 100);
    public record ColorTemperature(double Value = 6500);
    public record MotionBlur(double Value = 0);
    public record LensflareIntensity(double Value = 0);
    public record BloomIntensity(double Value = 0);
    public record VignetteIntensity(double Value = 0);
    public record ChromaticAberration(double Value = 0);

    // Capture
    public record ScreenshotViewportAspectRatio(bool Value = false);
    public record ScreenshotDepthRange(double Value = 100);
    public record ScreenshotDefaultExtension(string Value = "png");
    public record ScreenshotAutoFolder(string Value = "");
    public record ScreenshotAutoFileNameEnabled(bool Value = false);
    public record PanoramaResolution(BasicTypes.PanoramaResolution Value = BasicTypes.PanoramaResolution.Normal);

    // Paper model: the categories kept coloured and the picked assets
    public record PaperModelFilterInverted(bool Value = false);
    public record PaperModelCategories(int Value = 0);
}
