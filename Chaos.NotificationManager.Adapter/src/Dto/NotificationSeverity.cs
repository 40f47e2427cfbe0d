/*
 * Ranks how important a notification is, from 0 to 2 in rising order.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>Specifies the notification's importance level.</summary>
public enum NotificationSeverity
{
    /// <summary>
    /// Informational is 0, so a notification sent without a severity reads back as Informational.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Informational")]
    Informational = 0,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Important")]
    Important = 1,
    /// <summary>
    /// Critical is the highest at 2. With the numbers ascending, comparing the enum values with
    /// &lt; and &gt; follows importance.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Critical")]
    Critical = 2,
}
