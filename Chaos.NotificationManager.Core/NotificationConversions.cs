/*
 * Maps the back end's values (Adapter.Dto) onto the service's own, keeping their order.
 */
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager;

/// <summary>
/// Extension methods that map each back-end enum value onto the service's matching value with a
/// switch. Any value not listed throws ArgumentOutOfRangeException rather than falling back to a
/// default, so a new back-end member must be added here before it can be converted.
/// </summary>
public static class NotificationConversions
{
    /// <summary>
    /// Important maps to Warning, and Critical maps to the Critical alias, which equals Error.
    /// </summary>
    public static Severity ToSeverity(this NotificationSeverity severity) => severity switch
    {
        NotificationSeverity.Informational => Severity.Info,
        NotificationSeverity.Important => Severity.Warning,
        NotificationSeverity.Critical => Severity.Critical,
        _ => throw new ArgumentOutOfRangeException(nameof(severity), severity, null)
    };

    public static NotificationDisplay ToDisplay(this NotificationPresentationHint hint) => hint switch
    {
        NotificationPresentationHint.Passive => NotificationDisplay.Silent,
        NotificationPresentationHint.Normal => NotificationDisplay.Inbox,
        NotificationPresentationHint.Banner => NotificationDisplay.PreferToast,
        NotificationPresentationHint.Attention => NotificationDisplay.ForceToast,
        _ => throw new ArgumentOutOfRangeException(nameof(hint), hint, null)
    };

    public static NotificationActionType ToActionType(this Adapter.Dto.NotificationActionType type) => type switch
    {
        Adapter.Dto.NotificationActionType.OpenUrl => NotificationActionType.Action,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };
}
