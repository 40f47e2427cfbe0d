/*
 * Stand-in for Chaos.Eris.Avalonia's resource keys, enums and attached properties (the house design
 * system is not to be had here). Only the members the notification manager's views use.
 */
namespace Chaos.Eris.Avalonia;

/// <summary>
/// Keys of the icon ControlThemes ErisTheme holds (blank placeholders).
/// </summary>
public static class IconKeys
{
    public const string Archive = nameof(Archive);
    public const string Check = nameof(Check);
    public const string ChevronDown = nameof(ChevronDown);
    public const string ChevronUp = nameof(ChevronUp);
    public const string Clock = nameof(Clock);
    public const string Close = nameof(Close);
    public const string Delete = nameof(Delete);
    public const string Error = nameof(Error);
    public const string ErisIconOne = nameof(ErisIconOne);
    public const string ErisIconTwo = nameof(ErisIconTwo);
    public const string ExternalLink = nameof(ExternalLink);
    public const string IcIndicatorCancel = nameof(IcIndicatorCancel);
    public const string IcNotificationNotice = nameof(IcNotificationNotice);
    public const string Icon_Inbox_Empty = nameof(Icon_Inbox_Empty);
    public const string MarkAllAsRead = nameof(MarkAllAsRead);
    public const string More = nameof(More);
    public const string Settings = nameof(Settings);

    internal static readonly string[] All =
    [
        Archive, Check, ChevronDown, ChevronUp, Clock, Close, Delete, Error, ErisIconOne, ErisIconTwo, ExternalLink,
        IcIndicatorCancel, IcNotificationNotice, Icon_Inbox_Empty, MarkAllAsRead, More, Settings
    ];
}

/// <summary>
/// Keys of the brushes ErisTheme holds.
/// </summary>
public static class BrushKeys
{
    public const string ControlBackground = nameof(ControlBackground);
    public const string ControlBackgroundHover = nameof(ControlBackgroundHover);
    public const string Critical = nameof(Critical);
    public const string CriticalPointerOver = nameof(CriticalPointerOver);
    public const string CriticalPressed = nameof(CriticalPressed);
    public const string CriticalSubtleBackground = nameof(CriticalSubtleBackground);
    public const string ErrorForeground = nameof(ErrorForeground);
    public const string ForegroundSecondary = nameof(ForegroundSecondary);
    public const string IconBackground = nameof(IconBackground);
    public const string IconForeground = nameof(IconForeground);
    public const string IconForegroundMuted = nameof(IconForegroundMuted);
    public const string IconSecondary = nameof(IconSecondary);
    public const string LinkForeground = nameof(LinkForeground);
    public const string LinkForegroundPointerOver = nameof(LinkForegroundPointerOver);
    public const string LinkForegroundPressed = nameof(LinkForegroundPressed);
    public const string SupportingText = nameof(SupportingText);
    public const string SurfaceBackground = nameof(SurfaceBackground);
    public const string Text = nameof(Text);
    public const string TextDisabled = nameof(TextDisabled);
    public const string TextForegroundMuted = nameof(TextForegroundMuted);
    public const string TextSecondary = nameof(TextSecondary);
    public const string TextTertiary = nameof(TextTertiary);
    public const string Window = nameof(Window);
}

public enum TextRole
{
    Body,
    Caption,
    Title,
    Heading,
    RegularMuted,
    Link,
    HeaderH2,
    TabHeader
}

public enum ButtonSize
{
    Medium,
    Small,
    Large,
    Jumbo
}

public enum ButtonRole
{
    Secondary,
    Primary,
    Tertiary,
    Ghost,
    Subtle
}

public enum IconAlignment
{
    Left,
    Right
}

public enum ProgressBarSize
{
    Medium,
    Small
}
