/*
 * Stand-in for the notifications back end's gRPC service, answering from a NotificationLog.
 */
using Grpc.Core;
using NotificationsBackend.Grpc;

namespace NotificationsBackend;

public sealed class NotificationsService(NotificationLog log) : Notifications.NotificationsBase
{
    public override Task<PollResponse> Poll(PollRequest request, ServerCallContext context)
        => Task.FromResult(log.Poll(request));

    public override Task<ReportEventsResponse> ReportEvents(ReportEventsRequest request, ServerCallContext context)
    {
        log.Report(request);
        return Task.FromResult(new ReportEventsResponse());
    }

    public override Task<PublishNotificationResponse> PublishNotification(PublishNotificationRequest request, ServerCallContext context)
    {
        log.Publish(request);
        return Task.FromResult(new PublishNotificationResponse());
    }

    public override Task<PublishTombstoneResponse> PublishTombstone(PublishTombstoneRequest request, ServerCallContext context)
        => log.PublishTombstone(request)
            ? Task.FromResult(new PublishTombstoneResponse())
            : throw new RpcException(new Status(StatusCode.NotFound, $"No notification '{request.ExternalId}'."));
}
