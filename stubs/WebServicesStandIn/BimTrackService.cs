// Stand-in for the BIM-Track web service (an outside issue-tracking service) as the collaboration
// settings call it: the sign-in giving a BIM-Track token for the user's account token, and the
// hubs and projects of a small fixed list, which need that token.
using System.Collections.Concurrent;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

internal static class BimTrackService
{
    private const string Root = "/api.bimtrack.example/v3/";

    private static readonly Hub[] Hubs =
    [
        new(1, "North Studio", [new(11, "City Library", new("Ada", "Lind", "ada@north.example"), new DateTime(2025, 3, 4)),
            new(12, "Harbour Offices", new("Ada", "Lind", "ada@north.example"), new DateTime(2025, 9, 20))]),
        new(2, "South Builders", [new(21, "School Extension", new("Tom", "Berg", "tom@south.example"), new DateTime(2026, 1, 15))]),
    ];

    public static void Map(WebApplication app)
    {
        // BIM-Track tokens given, with the account token each was given for.
        var tokens = new ConcurrentDictionary<string, string>();
        bool SignedIn(HttpContext context) => context.Token() is { } token && tokens.ContainsKey(token);

        app.MapPost(Root + "auth/token", (HttpContext context) =>
        {
            if (context.Token() is not { } account)
                return Unauthorized();
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = account;
            return Json(new { AccessToken = token });
        });
        app.MapGet(Root + "hubs", (HttpContext context) =>
            SignedIn(context) ? Json(Hubs.Select(h => new { h.Id, h.Name })) : Unauthorized());
        app.MapGet(Root + "hubs/{id:long}/projects", (HttpContext context, long id) =>
            !SignedIn(context) ? Unauthorized()
            : Hubs.FirstOrDefault(h => h.Id == id) is { } hub ? Json(hub.Projects)
            : Error(404, Eltador.WebServices.Errors.ApiErrorKind.NotFound, $"No hub {id}."));
    }

    private sealed record Hub(long Id, string Name, Project[] Projects);

    private sealed record Project(long Id, string Name, User Author, DateTime CreationDate);

    private sealed record User(string FirstName, string LastName, string Email);
}
