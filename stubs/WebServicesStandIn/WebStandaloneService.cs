// Stand-in for the web-standalone hosting service: packages uploaded anonymously (owned by a
// licence and user id) or to an account (owned by the bearer token), their details, listing,
// replacement, deletion and migration to an account.
using Eltador.WebServices.Errors;
using Eltador.WebStandalone.Dto;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

internal static class WebStandaloneService
{
    private const string Root = "/api2.example/v1/api/";

    public static void Map(WebApplication app, StandInStore store)
    {
        IResult RequestUpload(HttpContext context)
        {
            var id = Guid.NewGuid();
            store.Packages[id] = new Package(store.ReserveBlob(context, out var uploadUrl));
            return Json(new UploadPackageTarget { Id = id, UploadUrl = uploadUrl });
        }

        app.MapPost(Root + "request_upload", RequestUpload);
        app.MapGet(Root + "account-webstandalone/request-upload", RequestUpload);
        app.MapPost(Root + "finish_upload/{id:guid}", (HttpContext context, Guid id, string licenseId, string userId, string eltadorVersion, string? projectName) =>
            Finish(store, context, id, projectName, eltadorVersion, null) ?? SetOwner(store, id, new UserIdentity(licenseId, userId), null));
        app.MapPost(Root + "delete/{id:guid}", (Guid id, string licenseId, string userId) =>
            Owned(store, id, new UserIdentity(licenseId, userId), null) is { } error ? error
            : store.Packages.TryRemove(id, out _) ? Results.Ok() : NotFound(id));
        app.MapGet(Root + "locate/{id:guid}", (Guid id) =>
            Details(store, id) is { } details ? Json(details.ViewLink) : NotFound(id));
        app.MapGet(Root + "details/{id:guid}", (Guid id) => Details(store, id) is { } details ? Json(details) : NotFound(id));
        app.MapPost(Root + "details", async Task<IResult> (HttpContext context) =>
            Json((await context.BodyAsync<Guid[]>()).Select(id => Details(store, id)).Where(d => d != null).ToList()));
        app.MapGet(Root + "list", (string licenseId, string userId) =>
            Json(store.Packages.Where(p => p.Value.Details != null && p.Value.Owner?.LicenseId == licenseId && p.Value.Owner.UserId == userId)
                .Select(p => p.Key).ToList()));

        app.MapPost(Root + "account-webstandalone/finish-upload/{id:guid}", async (HttpContext context, Guid id) =>
        {
            if (context.Token() is not { } token)
                return Unauthorized();
            var data = await context.BodyAsync<AccountUploadPackageData>();
            return Finish(store, context, id, data.ProjectName, data.EltadorVersion, data.Title) ?? SetOwner(store, id, null, token);
        });
        app.MapPut(Root + "account-webstandalone/uploads/", async Task<IResult> (HttpContext context) =>
        {
            if (context.Token() is not { } token)
                return Unauthorized();
            var request = await context.BodyAsync<ReplaceAccountPackageRequest>();
            if ((Owned(store, request.SourceGuid, null, token) ?? Owned(store, request.TargetGuid, null, token)) is { } error)
                return error;
            var (source, target) = (store.Packages[request.SourceGuid], store.Packages[request.TargetGuid]);
            (source.BlobId, source.Title, source.EltadorVersion) = (target.BlobId, target.Title, target.EltadorVersion);
            store.Packages.TryRemove(request.TargetGuid, out _);
            return Json(source.Details);
        });
        app.MapGet(Root + "account-webstandalone/eltador-and-chaos", (HttpContext context) =>
            context.Token() is { } token
                ? Json(store.Packages.Values.Where(p => p.Details != null && p.OwnerToken == token).Select(p => p.Details).ToList())
                : Unauthorized());
        app.MapGet(Root + "account-webstandalone/{id:guid}", (HttpContext context, Guid id) =>
            context.Token() is not { } token ? Unauthorized() : Owned(store, id, null, token) ?? Json(store.Packages[id].Details));
        app.MapDelete(Root + "account-webstandalone/{id:guid}", (HttpContext context, Guid id) =>
            context.Token() is not { } token ? Unauthorized()
            : Owned(store, id, null, token) ?? (store.Packages.TryRemove(id, out _) ? Results.Ok() : NotFound(id)));
        app.MapPost(Root + "webstandalone-migration", async Task<IResult> (HttpContext context) =>
        {
            if (context.Token() is not { } token)
                return Unauthorized();
            var request = await context.BodyAsync<MigrationRequest>();
            if (!store.Packages.TryGetValue(request.ProjectGuid, out var package) || package.Details == null)
                return NotFound(request.ProjectGuid);
            if (package.Owner?.UserId != request.UserId)
                return Error(403, ApiErrorKind.Forbidden, $"Package {request.ProjectGuid} belongs to another user.");
            (package.Owner, package.OwnerToken) = (null, token);
            context.Response.Headers.Location = $"{context.BaseUrl()}{Root}account-webstandalone/{request.ProjectGuid}";
            return Results.StatusCode(201);
        });
        app.MapPost(Root + "chaos-webstandalone-migration/migrate-range", async Task<IResult> (HttpContext context) =>
        {
            if (context.Token() is not { } token)
                return Unauthorized();
            return Json((await context.BodyAsync<Guid[]>()).Select(id =>
            {
                var owned = Owned(store, id, null, token) == null;
                if (owned)
                    store.Packages[id].Details!.IsHostedInCollaboration = true;
                return new ChaosMigrationResult { WebStandaloneGuid = id, WasSuccessful = owned };
            }).ToList());
        });
    }

    private static IResult NotFound(Guid id) => Error(404, ApiErrorKind.NotFound, $"No package {id}.");

    private static PackageDetails? Details(StandInStore store, Guid id) =>
        store.Packages.TryGetValue(id, out var package) ? package.Details : null;

    /// <summary>
    /// Records the details of an uploaded package; else the error to send.
    /// </summary>
    private static IResult? Finish(StandInStore store, HttpContext context, Guid id, string? projectName, string? version, string? title)
    {
        if (!store.Packages.TryGetValue(id, out var package) || package.Details != null)
            return NotFound(id);
        if (!store.IsUploaded(package.BlobId))
            return Error(409, ApiErrorKind.Conflict, $"Package {id} was not uploaded.");
        package.Details = new PackageDetails
        {
            Id = id, ProjectName = projectName ?? "", CreateTime = DateTime.UtcNow, ViewLink = $"{context.BaseUrl()}/webstandalone/{id}"
        };
        (package.EltadorVersion, package.Title) = (version, title);
        return null;
    }

    private static IResult SetOwner(StandInStore store, Guid id, UserIdentity? owner, string? token)
    {
        var package = store.Packages[id];
        (package.Owner, package.OwnerToken) = (owner, token);
        return Json(package.Details);
    }

    /// <summary>
    /// Null when the finished package belongs to the identity or token; else the error to send.
    /// </summary>
    private static IResult? Owned(StandInStore store, Guid id, UserIdentity? owner, string? token)
    {
        if (!store.Packages.TryGetValue(id, out var package) || package.Details == null)
            return NotFound(id);
        var isOwner = token != null
            ? package.OwnerToken == token
            : package.Owner?.LicenseId == owner!.LicenseId && package.Owner.UserId == owner.UserId;
        return isOwner ? null : Error(403, ApiErrorKind.Forbidden, $"Package {id} belongs to someone else.");
    }
}
