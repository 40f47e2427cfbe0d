namespace Eltador.BasicTypes;

/// <summary>The size of captured images and videos; Custom takes the width and height settings.</summary>
public enum ScreenshotResolution
{
    Current,
    WindowSize,
    FullWindowSize,
    HD,
    FullHD,
    FourKUHD,
    Resolution4_8K,
    Custom,
}
