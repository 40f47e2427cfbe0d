/*
 * A button or link of a notification.
 */
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager;

/// <summary>
/// Plain data: ID, Kind, Label and Type must be set at creation, while Uri may stay null.
/// </summary>
public sealed class NotificationAction
{
    public required string ID { get; init; }
    public required NotificationActionKind Kind { get; init; }
    public required DisplayString Label { get; init; }
    public required NotificationActionType Type { get; init; }
    public bool IsPrimary { get; init; }
    public Uri? Uri { get; init; }
}
