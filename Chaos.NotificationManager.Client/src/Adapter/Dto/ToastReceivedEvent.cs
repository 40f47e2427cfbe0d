/*
 * Queued event for an incoming toast, holding its id, topic and severity as received.
 */
using System;

namespace Chaos.NotificationManager.Adapter.Dto;

internal class ToastReceivedEvent : IEvent
{
    public required String Id { get; init; }
    public required String Topic { get; init; }
    public required NotificationSeverity Severity { get; init; }
}
