/*
 * Carries the user's colour mode. Light is 0, so a message that omits the theme reads back as
 * Light, and Dark must be set explicitly.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>Represents the user's preferred color mode.</summary>
public enum Theme
{
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Light")]
    Light = 0,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Dark")]
    Dark = 1,
}
