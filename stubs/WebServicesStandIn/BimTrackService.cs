// Stand-in for the BIM-Track web service (an outside issue-tracking service) as the collaboration
// settings and the collaboration panel call it: the sign-in giving a BIM-Track token for the user's
// account token; the hubs and projects of a small fixed list, each project's fixed lists (types,
// priorities, people, ...), its issues and their screenshots kept in memory, which need that token.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

/// <summary>
/// Any bearer token gets a fresh BIM-Track token, kept only in memory, which every hub and project
/// call then needs. Project calls also check that the project belongs to the hub. Issues are kept
/// per project in a list locked on each use, numbered one above the highest existing number and
/// stamped with the UTC time. A listing skips archived issues unless asked, orders them by number
/// and returns at most pageSize of them. Screenshots are stored by a new Guid and returned as PNG
/// under any hub and project that passes the check.
/// </summary>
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

        // Per project: its issues as the client sent them, numbered here; screenshots by id.
        var issues = new ConcurrentDictionary<long, List<JsonObject>>();
        var snapshots = new ConcurrentDictionary<Guid, byte[]>();
        IResult? Refused(HttpContext context, long hub, long project) =>
            !SignedIn(context) ? Unauthorized()
            : Hubs.Any(h => h.Id == hub && h.Projects.Any(p => p.Id == project)) ? null
            : Error(404, Eltador.WebServices.Errors.ApiErrorKind.NotFound, $"No project {project} in hub {hub}.");
        IResult NoIssue(long number) => Error(404, Eltador.WebServices.Errors.ApiErrorKind.NotFound, $"No issue {number}.");
        static long Number(JsonObject issue) => issue["number"]!.GetValue<long>();
        const string projectRoot = Root + "hubs/{hub:long}/projects/{project:long}/";

        app.MapGet(projectRoot + "metadata", (HttpContext context, long hub, long project) => Refused(context, hub, project) ?? Json(Metadata));
        app.MapGet(projectRoot + "issues", (HttpContext context, long hub, long project, bool includeArchived, int pageSize) =>
        {
            if (Refused(context, hub, project) is { } refused)
                return refused;
            var list = issues.GetOrAdd(project, _ => []);
            lock (list)
            {
                var matching = list.Where(i => includeArchived || i["isArchived"]?.GetValue<bool>() != true).OrderBy(Number).ToArray();
                return Results.Text(new JsonObject { ["total"] = matching.Length, ["issues"] = new JsonArray(matching.Take(pageSize).Select(i => i.DeepClone()).ToArray()) }.ToJsonString(), "application/json");
            }
        });
        app.MapPost(projectRoot + "issues", async (HttpContext context, long hub, long project) =>
        {
            if (Refused(context, hub, project) is { } refused)
                return refused;
            var issue = (await JsonNode.ParseAsync(context.Request.Body))!.AsObject();
            var list = issues.GetOrAdd(project, _ => []);
            lock (list)
            {
                issue["number"] = list.Select(Number).DefaultIfEmpty(0).Max() + 1;
                issue["lastModifiedDate"] = DateTime.UtcNow;
                list.Add(issue);
                return Results.Text(issue.ToJsonString(), "application/json");
            }
        });
        app.MapPut(projectRoot + "issues/{number:long}", async (HttpContext context, long hub, long project, long number) =>
        {
            if (Refused(context, hub, project) is { } refused)
                return refused;
            var issue = (await JsonNode.ParseAsync(context.Request.Body))!.AsObject();
            var list = issues.GetOrAdd(project, _ => []);
            lock (list)
            {
                var index = list.FindIndex(i => Number(i) == number);
                if (index < 0)
                    return NoIssue(number);
                issue["number"] = number;
                issue["lastModifiedDate"] = DateTime.UtcNow;
                list[index] = issue;
                return Results.Text(issue.ToJsonString(), "application/json");
            }
        });
        app.MapDelete(projectRoot + "issues/{number:long}", (HttpContext context, long hub, long project, long number) =>
        {
            if (Refused(context, hub, project) is { } refused)
                return refused;
            var list = issues.GetOrAdd(project, _ => []);
            lock (list)
                return list.RemoveAll(i => Number(i) == number) > 0 ? Results.NoContent() : NoIssue(number);
        });
        app.MapPost(projectRoot + "snapshots", async (HttpContext context, long hub, long project) =>
        {
            if (Refused(context, hub, project) is { } refused)
                return refused;
            using var bytes = new MemoryStream();
            await context.Request.Body.CopyToAsync(bytes);
            var id = Guid.NewGuid();
            snapshots[id] = bytes.ToArray();
            return Json(new { Id = id });
        });
        app.MapGet(projectRoot + "snapshots/{id:guid}", (HttpContext context, long hub, long project, Guid id) =>
            Refused(context, hub, project) ?? (snapshots.TryGetValue(id, out var png) ? Results.Bytes(png, "image/png")
                : Error(404, Eltador.WebServices.Errors.ApiErrorKind.NotFound, $"No snapshot {id}.")));
    }

    private static BimTrackValue[] Values(params string[] names) => names.Select((name, i) => new BimTrackValue(i + 1, name, i + 1)).ToArray();

    private static readonly object Metadata = new
    {
        Types = Values("Clash", "Request for information", "Design change"),
        Priorities = Values("High", "Medium", "Low"),
        Disciplines = Values("Architecture", "Structure", "Mechanical", "Electrical"),
        Zones = Values("Ground floor", "First floor", "Roof"),
        Phases = Values("Design", "Construction"),
        Users = Values("Ada Lind", "Tom Berg"),
        Groups = new[] { "Coordination", "Site visit" },
        Teams = Values("Architects", "Engineers"),
        CustomAttributes = new object[] { new { Id = 1, Name = "Cost impact", Values = Values("None", "Minor", "Major") }, new { Id = 2, Name = "Reference", Values = (object?)null } },
    };

    private sealed record BimTrackValue(long Id, string Name, int Order);

    private sealed record Hub(long Id, string Name, Project[] Projects);

    private sealed record Project(long Id, string Name, User Author, DateTime CreationDate);

    private sealed record User(string FirstName, string LastName, string Email);
}
