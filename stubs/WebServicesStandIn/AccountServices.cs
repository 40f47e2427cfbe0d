// Stand-in for the user-account service (licences of the signed-in account) and the web-dev
// account service (login with a user list from seed.json, licences and token check).
using Eltador.WebServices.Errors;
using Newtonsoft.Json.Linq;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

/// <summary>
/// Maps endpoints answering from the seed: account licences keyed by the bearer token itself, and a
/// web-dev login issuing tokens in store.WebDevTokens that the licence and verify endpoints
/// require.
/// </summary>
internal static class AccountServices
{
    private const string UserAccountRoot = "/api2.vendor.example/useraccount/";
    private const string WebDevRoot = "/account.vendor-portal.example/";

    public static void Map(WebApplication app, StandInStore store)
    {
        app.MapGet(UserAccountRoot + "api/v1/licenses/me", (HttpContext context) =>
            context.Token() is { } token && store.Seed["accountLicenses"]![token] is JArray licenses
                ? Json(licenses)
                : Unauthorized());

        app.MapPost(WebDevRoot + "api/login/app", async Task<IResult> (HttpContext context) =>
        {
            var credentials = await context.BodyAsync<JObject>();
            if (WebDevUser(store, (string?)credentials["login"]) is not { } user || (string?)user["Password"] != (string?)credentials["password"])
                return Error(401, ApiErrorKind.Unauthorized, "Wrong login or password.");
            var token = Guid.NewGuid().ToString("N");
            store.WebDevTokens[token] = (string)user["Login"]!;
            return Json(new { Token = token, HasAccount = true });
        });
        app.MapGet(WebDevRoot + "api/users/licenses", (HttpContext context) =>
            context.Token() is { } token && store.WebDevTokens.TryGetValue(token, out var login)
                ? Json(WebDevUser(store, login)!["Licenses"])
                : Unauthorized());
        app.MapGet(WebDevRoot + "api/users/verify-token", (HttpContext context) =>
            context.Token() is { } token && store.WebDevTokens.ContainsKey(token) ? Results.Ok() : Unauthorized());
    }

    private static JToken? WebDevUser(StandInStore store, string? login) =>
        store.Seed["webDevUsers"]!.FirstOrDefault(user => (string?)user["Login"] == login);
}
