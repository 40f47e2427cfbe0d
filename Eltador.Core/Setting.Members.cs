using Eltador.BasicTypes;

namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Assets: the folder the custom asset library lists (the custom asset editor's output folder).
    public record LocalAssetsDirectory(string Value = "");

    // Renderer look the building-performance colouring switches away from and back to.
    public record RenderingStyle(BasicTypes.RenderingStyle Value = BasicTypes.RenderingStyle.Normal);
    public record ArtisticMode(ArtMode Value = ArtMode.WorkMode);

    // Capture: what a screenshot writes besides the image
    public record ExportBackgroundMask(bool Value = false) : ISingleValueObject<bool>;
    public record ScreenshotJsonExport(bool Value = false) : ISingleValueObject<bool>;
    public record ApplyAlphaChannelDuringImageExport(bool Value = false) : ISingleValueObject<bool>;

    // Sound: whether the renderer draws the sound sources' icons
    public record RenderSoundSources(bool Value = true) : ISingleValueObject<bool>;

    // Cloud collaboration: the size the export dialog was last closed at (its markup's minimum at first).
    public record CloudCollaborationExportDialogWidth(double Value = 362);
    public record CloudCollaborationExportDialogHeight(double Value = 600);

    // Scene export
    public record PromptToVraySceneExport(bool Value = true);

    // Visual: the sky
    public record SkyboxFile(string Value = "") : ISingleValueObject<string>;

    // Materials: the folder the textures of imported materials are written to (empty until chosen).
    public record ImportedTexturesPath(string Value = "");

    // Materials: the online library materials the user marked as favourites.
    public record MaterialLibraryFavorites(Guid[]? Value = null);

    // Visual settings: camera
    public record ProjectionMode(BasicTypes.ProjectionModes Value = BasicTypes.ProjectionModes.Default);

    // Renderer window: mouse, gamepad and space mouse
    public record MouseSpeedMultiplier(float Value = 1f) : ISingleValueObject<float>;
    public record MouseSmoothing(float Value = 1f) : ISingleValueObject<float>;
    public record MoveSpeedMultiplier(float Value = 1f) : ISingleValueObject<float>;
    public record CameraMovementSmoothing(float Value = 2f) : ISingleValueObject<float>;
    public record MouseInvertX(bool Value = false) : ISingleValueObject<bool>;
    public record MouseInvertY(bool Value = false) : ISingleValueObject<bool>;
    public record GamepadInvertY(bool Value = false) : ISingleValueObject<bool>;
    public record UseSpaceMouse(bool Value = false) : ISingleValueObject<bool>;

    // Renderer window: the spectator's size, in metres
    public record SpectatorHeight(float Value = 1.7f) : ISingleValueObject<float>;
    public record SpectatorWidth(float Value = 0.4f) : ISingleValueObject<float>;

    // Renderer window: the screenshot key (modifier keys and physical key, as ints)
    public record ScreenshotHotKeyModifierKeys(int Value = 0) : ISingleValueObject<int>;
    public record ScreenshotHotKeyPurePhysicalKey(int Value = 0) : ISingleValueObject<int>;

    // Renderer window: its caption, icon and overlay (file paths; empty for none)
    public record CustomWindowCaptionEnabled(bool Value = false) : ISingleValueObject<bool>;
    public record CustomWindowCaption(string Value = "") : ISingleValueObject<string>;
    public record CustomIconFile(string Value = "") : ISingleValueObject<string>;
    public record CustomUiOverlayFile(string Value = "") : ISingleValueObject<string>;
    public record CustomUiOverlayAnchor(int Value = (int)AnchorPoint.RightBottom) : ISingleValueObject<int>;

    // Renderer window: kept over other windows; sound
    public record KeepEltadorWindowTopmost(bool Value = false) : ISingleValueObject<bool>;
    public record IsAuralizationEnabled(bool Value = true) : ISingleValueObject<bool>;

    // Capture: the size of screenshots and videos (Custom takes the width and height below)
    public record ScreenshotResolution(BasicTypes.ScreenshotResolution Value = BasicTypes.ScreenshotResolution.Current)
        : ISingleValueObject<BasicTypes.ScreenshotResolution>
    {
        public ScreenshotResolution() : this(BasicTypes.ScreenshotResolution.Current) { }
    }

    public record ScreenshotResolutionX(uint Value = 1920) : ISingleValueObject<uint>
    {
        public ScreenshotResolutionX() : this(1920) { }
    }

    public record ScreenshotResolutionY(uint Value = 1080) : ISingleValueObject<uint>
    {
        public ScreenshotResolutionY() : this(1080) { }
    }

    // Capture: video encoding
    public record RecordBitrateMode(BitrateMode Value = BitrateMode.Web) : ISingleValueObject<BitrateMode>
    {
        public RecordBitrateMode() : this(BitrateMode.Web) { }
    }

    public record RecordFramesPerSecond(uint Value = 30) : ISingleValueObject<uint>
    {
        public RecordFramesPerSecond() : this(30) { }
    }

    // Visual: rendering
    public record RenderQuality(BasicTypes.RenderQuality Value = BasicTypes.RenderQuality.High)
        : ISingleValueObject<BasicTypes.RenderQuality>
    {
        public RenderQuality() : this(BasicTypes.RenderQuality.High) { }
    }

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
