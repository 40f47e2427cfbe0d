// Stand-in for the panorama hosting service (current and legacy): online panoramas uploaded with
// a licence, account panoramas kept per account (the bearer token up to its first dot, as the
// account agent stand-in makes its tokens), replacement and migration.
using Eltador.Panorama.Dto;
using Eltador.Panorama.Dto.Errors;
using Eltador.WebServices.Errors;
using Newtonsoft.Json.Linq;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

internal static class PanoramaService
{
    private const string Root = "/api.panorama-service.example/v3/";
    private const string LegacyRoot = "/legacy-api.panorama-service.example/v3/";

    public static void Map(WebApplication app, StandInStore store)
    {
        app.MapPost(Root + "request_upload", async Task<IResult> (HttpContext context) =>
        {
            var metaData = await context.BodyAsync<PanoramaMetaData>();
            var viewKey = Guid.NewGuid();
            store.OnlinePanoramas[viewKey] = new OnlinePanorama(metaData, store.ReserveBlob(context, out var uploadUrl));
            return Json(new OngoingPanoramaRequest
            {
                ViewKey = viewKey,
                ViewLink = $"{context.BaseUrl()}/view/{viewKey}",
                DeleteLink = $"{context.BaseUrl()}{Root}delete/{viewKey}",
                UploadUrl = uploadUrl
            });
        });
        app.MapGet("/view/{key:guid}", (Guid key) =>
        {
            if (!store.OnlinePanoramas.TryGetValue(key, out var panorama) || panorama.IsDeleted || !store.IsUploaded(panorama.BlobId))
                return Error(404, ApiErrorKind.NotFound, $"No panorama {key}.");
            panorama.ViewCount++;
            panorama.LastView = DateTime.UtcNow.ToString("O");
            var blob = store.Blobs[panorama.BlobId]!;
            return Results.Bytes(blob.Bytes, blob.ContentType);
        });
        app.MapGet(Root + "delete/{key:guid}", (Guid key) =>
        {
            if (!store.OnlinePanoramas.TryGetValue(key, out var panorama))
                return Error(404, ApiErrorKind.NotFound, $"No panorama {key}.");
            panorama.IsDeleted = true;
            return Results.Ok();
        });
        app.MapPost(Root + "state", async Task<IResult> (HttpContext context) =>
            Json((await context.BodyAsync<Guid[]>()).Select(id => State(store, id.ToString())).ToArray()));
        app.MapGet(LegacyRoot + "state/{ids}", (string ids) =>
            Json(ids.Split(',').Select(id => State(store, id)).ToArray()));

        app.MapGet(Root + "account-panorama/request-upload", (HttpContext context) =>
            context.Token() is { } token ? Json(Reserve(store, context, token, Guid.NewGuid(), false)) : Unauthorized());
        app.MapGet(Root + "account-panorama/request-replace/{guid:guid}", (HttpContext context, Guid guid) =>
            context.Token() is not { } token ? Unauthorized()
            : !Panoramas(store, token).ContainsKey(guid) ? Error(404, ApiErrorKind.NotFound, $"No panorama {guid}.")
            : Json(Reserve(store, context, token, guid, true)));
        app.MapPost(Root + "account-panorama/finish-upload", async Task<IResult> (HttpContext context) =>
        {
            if (context.Token() is not { } token)
                return Unauthorized();
            var metaData = await context.BodyAsync<AccountPanoramaMetaData>();
            if (Panoramas(store, token).TryGetValue(metaData.PanoramaGuid, out var existing))
                return Error(409, ApiErrorKind.Conflict, $"Panorama {metaData.PanoramaGuid} is already stored.",
                    new AccountPanoramaConflictErrorContext { Guid = metaData.PanoramaGuid, ExistingValue = existing, ConflictValue = metaData });
            if (TakeSlot(store, context, token, metaData.PanoramaGuid, false, out var slot) is { } error)
                return error;
            var state = JObject.FromObject(metaData).ToObject<AccountPanoramaServerStateData>()!;
            state.AccountViewGuid = Guid.NewGuid();
            state.ViewLink = $"{context.BaseUrl()}/view/{state.AccountViewGuid}";
            state.IsTrial = string.IsNullOrEmpty(metaData.LicenseId);
            SetImages(context, state, slot!);
            return Json(Panoramas(store, token)[state.PanoramaGuid] = state);
        });
        app.MapPost(Root + "account-panorama/finish-replace", async Task<IResult> (HttpContext context) =>
        {
            if (context.Token() is not { } token)
                return Unauthorized();
            var request = await context.BodyAsync<AccountPanoramaReplaceRequest>();
            if (TakeSlot(store, context, token, request.PanoramaGuid, true, out var slot) is { } error)
                return error;
            var state = Panoramas(store, token)[request.PanoramaGuid];
            (state.IsStereo, state.ProjectName, state.UserId) = (request.IsStereo, request.ProjectName, request.UserId);
            (state.Width, state.Height, state.Camera) = (request.Width, request.Height, request.Camera);
            SetImages(context, state, slot!);
            return Json(state);
        });
        app.MapGet(Root + "account-panorama", (HttpContext context) =>
            context.Token() is { } token ? Json(Panoramas(store, token).Values.ToArray()) : Unauthorized());
        app.MapGet(Root + "account-panorama/{guid:guid}", (HttpContext context, Guid guid) =>
            context.Token() is not { } token ? Unauthorized()
            : Panoramas(store, token).TryGetValue(guid, out var state) ? Json(state)
            : Error(404, ApiErrorKind.NotFound, $"No panorama {guid}."));
        app.MapDelete(Root + "account-panorama/{guid:guid}", (HttpContext context, Guid guid) =>
            context.Token() is not { } token ? Unauthorized()
            : Panoramas(store, token).TryRemove(guid, out _) ? Json(true)
            : Error(404, ApiErrorKind.NotFound, $"No panorama {guid}."));

        app.MapPost(Root + "panorama-migration", async Task<IResult> (HttpContext context) =>
        {
            if (context.Token() is not { } token)
                return Unauthorized();
            var request = await context.BodyAsync<MigrationRequest>();
            var thumbnail = Guid.NewGuid();
            store.Blobs[thumbnail] = new Blob(request.Thubmnail ?? [], "image/jpeg");
            var state = new AccountPanoramaServerStateData
            {
                PanoramaGuid = Guid.NewGuid(), AccountViewGuid = Guid.NewGuid(), Title = request.Title,
                ProjectName = request.ProjectName, Width = request.Width, Height = request.Height, Camera = request.Camera,
                CreatedAt = DateTime.UtcNow, ThumbnailDownloadUrl = BlobUrl(context, thumbnail)
            };
            if (store.OnlinePanoramas.TryGetValue(request.DeletionGuid, out var online))
            {
                online.IsDeleted = true;
                state.ImageDownloadUrl = BlobUrl(context, online.BlobId);
            }
            Panoramas(store, token)[state.PanoramaGuid] = state;
            store.PanoramaMigrations[request.DeletionGuid] = state.PanoramaGuid;
            context.Response.Headers.Location = $"{context.BaseUrl()}{Root}account-panorama/{state.PanoramaGuid}";
            return Results.StatusCode(201);
        });
        app.MapPut(Root + "panorama-migration/existing", async Task<IResult> (HttpContext context) =>
        {
            if (context.Token() is not { } token)
                return Unauthorized();
            var request = await context.BodyAsync<MigrationUpdateRequest>();
            if (!Panoramas(store, token).ContainsKey(request.ExistingPanoramaGuid))
                return Error(404, ApiErrorKind.NotFound, $"No panorama {request.ExistingPanoramaGuid}.");
            store.PanoramaMigrations[request.OldPanoramaGuid] = request.ExistingPanoramaGuid;
            return Results.NoContent();
        });
    }

    private static PanoramaServerStateData State(StandInStore store, string id) =>
        Guid.TryParse(id, out var key) && store.OnlinePanoramas.TryGetValue(key, out var panorama)
            ? new PanoramaServerStateData
            {
                ViewId = id, IsDeleted = panorama.IsDeleted, IsTrial = string.IsNullOrEmpty(panorama.MetaData.LicenseId),
                ViewCount = panorama.ViewCount, LastView = panorama.LastView
            }
            : new PanoramaServerStateData { ViewId = id, IsValid = false };

    private static System.Collections.Concurrent.ConcurrentDictionary<Guid, AccountPanoramaServerStateData> Panoramas(StandInStore store, string token) =>
        store.AccountPanoramas.GetOrAdd(token.Split('.')[0], _ => new());

    private static AccountPanoramaUploadData Reserve(StandInStore store, HttpContext context, string token, Guid guid, bool isReplace)
    {
        var image = store.ReserveBlob(context, out var imageUrl);
        var thumbnail = store.ReserveBlob(context, out var thumbnailUrl);
        store.PanoramaSlots[guid] = new PanoramaSlot(token, image, thumbnail, isReplace);
        return new AccountPanoramaUploadData { Guid = guid, ImageUploadUrl = imageUrl, ThumbnailUploadUrl = thumbnailUrl };
    }

    /// <summary>
    /// Takes the token's slot for the guid once both images are uploaded; else the error to send.
    /// </summary>
    private static IResult? TakeSlot(StandInStore store, HttpContext context, string token, Guid guid, bool isReplace, out PanoramaSlot? slot)
    {
        if (!store.PanoramaSlots.TryGetValue(guid, out slot) || slot.Token != token || slot.IsReplace != isReplace)
            return Error(404, ApiErrorKind.NotFound, $"No upload of panorama {guid} was requested.");
        foreach (var (blob, type) in new[] { (slot.ImageBlob, "image"), (slot.ThumbnailBlob, "thumbnail") })
            if (!store.IsUploaded(blob))
                return Error(404, ApiErrorKind.NotFound, $"The {type} of panorama {guid} was not uploaded.",
                    new ImageNotFoundErrorContext { PanoramaGuid = guid, ImageType = type });
        store.PanoramaSlots.TryRemove(guid, out _);
        return null;
    }

    private static void SetImages(HttpContext context, AccountPanoramaServerStateData state, PanoramaSlot slot)
    {
        state.ImageDownloadUrl = BlobUrl(context, slot.ImageBlob);
        state.ThumbnailDownloadUrl = BlobUrl(context, slot.ThumbnailBlob);
    }
}
