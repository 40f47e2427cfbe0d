// Stand-in for the feedback service (report, file upload, finish) and the click-tracking and
// language-reporting services (reports kept with the x-api-key they came with; keys from seed.json).
using Eltador.Feedback.Client;
using Eltador.Feedback.Dto;
using Eltador.WebServices.Errors;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

internal static class ReportServices
{
    private const string FeedbackRoot = "/api2.feedback-service.example/v4/";

    public static void Map(WebApplication app, StandInStore store)
    {
        app.MapPost(FeedbackRoot + "request_upload", async Task<IResult> (HttpContext context) =>
        {
            var data = await context.BodyAsync<FeedbackData>();
            var id = store.NextFeedbackId();
            store.Feedback[id] = new FeedbackRecord(data, store.ReserveBlob(context, out var uploadUrl));
            return Json(new OngoingFeedbackRequest { Id = id, UploadUrl = uploadUrl });
        });
        app.MapPost(FeedbackRoot + "finish_upload/{id:long}", (long id) =>
        {
            if (!store.Feedback.TryGetValue(id, out var record))
                return Error(404, ApiErrorKind.NotFound, $"No feedback {id}.");
            if (!store.IsUploaded(record.BlobId))
                return Error(409, ApiErrorKind.Conflict, $"The file of feedback {id} was not uploaded.");
            record.IsFinished = true;
            return Results.Ok();
        });

        MapReports(app, "/api.tracking-service.example/clicktracking/", "clickTracking", store, store.ClickReports);
        MapReports(app, "/api2.reporting.example/lng/", "languageReporting", store, store.LanguageReports);
    }

    private static void MapReports(WebApplication app, string root, string keysName, StandInStore store,
        System.Collections.Concurrent.ConcurrentQueue<Report> reports) =>
        app.MapPost(root, async Task<IResult> (HttpContext context) =>
        {
            var key = context.Request.Headers["x-api-key"].ToString();
            if (!store.Seed["apiKeys"]![keysName]!.Any(accepted => (string?)accepted == key))
                return Error(403, ApiErrorKind.Forbidden, "Unknown API key.");
            using var reader = new StreamReader(context.Request.Body);
            reports.Enqueue(new Report(key, await reader.ReadToEndAsync()));
            return Results.Ok();
        });
}
