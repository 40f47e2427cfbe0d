/*
 * Names the operating system in a message, with Windows at 0 as the value when the field is unset.
 * This enum has the same name as System.OperatingSystem, and the using System directive brings
 * both into scope. Inside this namespace the name still resolves to this enum, because types in
 * the enclosing namespace take precedence over those imported by a using directive.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>Represents supported operating systems.</summary>
public enum OperatingSystem
{
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Windows")]
    Windows = 0,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Mac")]
    Mac = 1,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Linux")]
    Linux = 2,
}
