using Eltador.BasicTypes;

namespace Eltador.EltadorSettings;

public static partial class Setting
{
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
}
