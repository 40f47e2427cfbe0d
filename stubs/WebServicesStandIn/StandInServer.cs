// Stand-in for the product's web services (panorama, legacy panorama, user account, web-dev
// account, feedback, click tracking, language reporting, asset deployment, web standalone,
// versioning, material library, BIM-Track), which can't be reached from here. One ASP.NET Core server on loopback mounts each
// service under /{original host}/{original path}, keeps what the clients send in memory and reads
// its fixed data (keys, users, licences, asset catalogue, releases) from seed.json beside it.
using System.Text.RegularExpressions;
using Eltador.WebServices.Errors;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json.Linq;

namespace WebServicesStandIn;

public sealed class StandInServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    private StandInServer(WebApplication app, StandInStore store)
    {
        _app = app;
        Store = store;
    }

    /// <summary>
    /// Everything the services keep, for a test to look into.
    /// </summary>
    public StandInStore Store { get; }

    public Uri BaseAddress => new(_app.Services.GetRequiredService<IServer>().Features
        .Get<IServerAddressesFeature>()!.Addresses.First() + "/");

    /// <summary>
    /// Listens on the given address (port 0 picks a free port).
    /// </summary>
    public static async Task<StandInServer> StartAsync(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        var store = new StandInStore(seed);

        // A sandbox or staging host ("api2-sbx.", "api-sandbox.", "account-staging.") reaches the
        // same service as the production host.
        app.Use((context, next) =>
        {
            context.Request.Path = Regex.Replace(context.Request.Path.Value!, @"^/([^/]*?)-(sbx|sandbox|staging)\.", "/$1.");
            return next(context);
        });
        app.UseRouting();

        app.MapPut("/blob/{id:guid}", async (HttpContext context, Guid id) =>
        {
            if (!store.Blobs.ContainsKey(id))
                return Api.Error(404, ApiErrorKind.NotFound, $"No upload slot {id}.");
            using var bytes = new MemoryStream();
            await context.Request.Body.CopyToAsync(bytes);
            store.Blobs[id] = new Blob(bytes.ToArray(), context.Request.ContentType);
            return Results.Ok();
        });
        app.MapGet("/blob/{id:guid}", (Guid id) => store.Blobs.TryGetValue(id, out var blob) && blob != null
            ? Results.Bytes(blob.Bytes, blob.ContentType)
            : Api.Error(404, ApiErrorKind.NotFound, $"No file {id}."));

        PanoramaService.Map(app, store);
        AccountServices.Map(app, store);
        ReportServices.Map(app, store);
        AssetDeploymentService.Map(app, store);
        WebStandaloneService.Map(app, store);
        VersioningService.Map(app, store);
        MaterialLibraryService.Map(app, store);
        BimTrackService.Map(app);

        await app.StartAsync();
        return new StandInServer(app, store);
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync() => await _app.DisposeAsync();
}

public sealed record Blob(byte[] Bytes, string? ContentType);
