// Stand-in for the product's web services: what every service of the stand-in shares (JSON with
// the clients' own settings, errors as ApiError, bearer tokens, upload slots).
using System.Text;
using Eltador.AssetDeployment2;
using Eltador.WebServices.Errors;
using Newtonsoft.Json;

namespace WebServicesStandIn;

internal static class Api
{
    /// <summary>
    /// Names for enums, strings for versions, as the asset deployment clients expect; the other
    /// clients read these too.
    /// </summary>
    internal static JsonSerializerSettings Settings => AssetDeploymentWebServiceOptions.ApiClientOptions.SerializerSettings;

    internal static IResult Json(object? value, int status = 200) =>
        Results.Text(JsonConvert.SerializeObject(value, Settings), "application/json", Encoding.UTF8, status);

    internal static IResult Error(int status, ApiErrorKind kind, string message, object? context = null) =>
        Json(new ApiError { Kind = kind, Message = message, Context = context }, status);

    internal static IResult Unauthorized() => Error(401, ApiErrorKind.Unauthorized, "A bearer token is needed.");

    internal static async Task<T> BodyAsync<T>(this HttpContext context)
    {
        using var reader = new StreamReader(context.Request.Body);
        return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync(), Settings)!;
    }

    /// <summary>
    /// The bearer token of the request, or null.
    /// </summary>
    internal static string? Token(this HttpContext context) =>
        context.Request.Headers.Authorization.ToString() is { } header && header.StartsWith("Bearer ") && header.Length > 7
            ? header[7..]
            : null;

    internal static string BaseUrl(this HttpContext context) => $"{context.Request.Scheme}://{context.Request.Host}";

    /// <summary>
    /// Reserves an upload slot and gives its absolute address.
    /// </summary>
    internal static Guid ReserveBlob(this StandInStore store, HttpContext context, out string uploadUrl)
    {
        var id = Guid.NewGuid();
        store.Blobs[id] = null;
        uploadUrl = BlobUrl(context, id);
        return id;
    }

    internal static string BlobUrl(HttpContext context, Guid id) => $"{context.BaseUrl()}/blob/{id}";
}
