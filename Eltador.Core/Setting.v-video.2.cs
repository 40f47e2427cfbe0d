using Eltador.BasicTypes;

namespace Eltador.EltadorSettings;

public static partial class Setting
{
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
}
