/*
 * Sends feedback, click-tracking and language reports through their clients and checks what the
 * server stored. Feedback takes three calls in order: metadata, which returns the request; the
 * file upload for that request; and the finish call. The click and language clients take the whole
 * endpoints object and send the API key of its environment along with the report body.
 */
using Eltador.ClickTracking;
using Eltador.ClickTracking.Client;
using Eltador.Endpoints;
using Eltador.Feedback;
using Eltador.Feedback.Client;
using Eltador.LanguageReporting.Client;
using Newtonsoft.Json.Linq;

namespace Eltador.WebServices.Tests;

public class ReportTests(StandInFixture fixture) : IClassFixture<StandInFixture>
{
    [Fact]
    public async Task FeedbackIsSentInThreeSteps()
    {
        var client = new FeedbackClient(fixture.Http, fixture.Endpoints.UseFeedbackEndpoint());
        var request = await client.UploadMetaDataAsync(new FeedbackData { Subject = "Crash", Message = "It stopped", LicenseId = "L1" });
        // No progress object is passed; the server must store the uploaded file with content type
        // application/zip.
        await client.UploadFileAsync(request, [0x50, 0x4b, 3, 4], null!, default);
        await client.FinishUploadAsync(request);

        // The record is looked up by the request id returned from the metadata call, and it is
        // finished only after FinishUploadAsync.
        var record = fixture.Server.Store.Feedback[request.Id];
        Assert.True(record.IsFinished);
        Assert.Equal("It stopped", record.Data.Message);
        Assert.Equal("application/zip", fixture.Server.Store.Blobs[record.BlobId]!.ContentType);
    }

    [Fact]
    public async Task ClickReportCarriesTheKeyOfTheEnvironment()
    {
        await new ClickTrackingClient(fixture.Http, fixture.Endpoints).SendReportAsync("{\"action\":\"render\"}");
        // Sandbox endpoints on the same server address differ only in environment, so the two
        // stored reports can be told apart only by their keys.
        var sandbox = new WebServicesEndpoints(EndpointType.Sandbox, fixture.Server.BaseAddress.ToString());
        await new ClickTrackingClient(fixture.Http, sandbox).SendReportAsync("{\"action\":\"export\"}");

        Assert.Equal(
            [new("<PRODUCTION_API_KEY>", "{\"action\":\"render\"}"), new WebServicesStandIn.Report("<SANDBOX_API_KEY>", "{\"action\":\"export\"}")],
            fixture.Server.Store.ClickReports);
    }

    [Fact]
    public async Task LanguageReportIsKeptWithItsKey()
    {
        var client = new LanguageReportClient(fixture.Http, fixture.Endpoints);
        await client.SendReportAsync(new LanguageReportData { Fingerprint = "F1", Language = "de-DE", LicenseId = "L1" });

        var report = Assert.Single(fixture.Server.Store.LanguageReports);
        Assert.Equal("<production-api-key>", report.ApiKey);
        // The body is kept as JSON text, and its Language field holds the culture that was sent.
        Assert.Equal("de-DE", (string?)JObject.Parse(report.Body)["Language"]);
    }
}
