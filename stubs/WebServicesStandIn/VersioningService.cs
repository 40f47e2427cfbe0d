// Stand-in for the update / versioning service: answers from the release list of seed.json
// (platform, kind, target, version, installer).
using Eltador.Versioning.Dto;
using Eltador.WebServices.Errors;
using Newtonsoft.Json.Linq;
using static WebServicesStandIn.Api;

namespace WebServicesStandIn;

internal static class VersioningService
{
    private const string Root = "/api2.updates.example/v2/";

    public static void Map(WebApplication app, StandInStore store)
    {
        var releases = store.Seed["releases"]!.ToObject<List<Release>>(Newtonsoft.Json.JsonSerializer.Create(Settings))!;

        app.MapGet(Root + "update_data", (Platform platform, string currentVersion, string? hostProgramName, bool isAlphaUser) =>
        {
            var newest = releases
                .Where(r => r.Platform == platform && (r.Kind == ReleaseKind.Release || isAlphaUser)
                    && (!Enum.TryParse<Target>(hostProgramName, true, out var target) || r.Target == target))
                .MaxBy(r => r.Version);
            var current = Version.Parse(currentVersion);
            if (newest == null || newest.Version <= current)
                return Json(null);
            return Json(new UpdateDataResponse
            {
                Version = newest.Version.ToString(), Notifications = newest.Installer.Changelog?.Note, DownloadUrl = newest.Installer.DownloadUrl,
                Kind = newest.Kind, IsImportant = newest.Version.Major != current.Major || newest.Version.Minor != current.Minor
            });
        });
        app.MapGet(Root + "{platform}/{kind}/versions/{target}/latest", (Platform platform, ReleaseKind kind, Target target) =>
            Newest(releases, platform, kind, target) is { } release
                ? Results.Text(release.Version.ToString())
                : Error(404, ApiErrorKind.NotFound, "No release."));
        app.MapGet(Root + "{platform}/{kind}/installers/{target}/latest", (Platform platform, ReleaseKind kind, Target target) =>
            Newest(releases, platform, kind, target) is { } release ? Json(release.Installer) : Error(404, ApiErrorKind.NotFound, "No release."));
        app.MapGet(Root + "{platform}/{kind}/installers/{target}", (Platform platform, ReleaseKind kind, Target target) =>
            Json(new InstallerCollection
            {
                Installers = releases.Where(r => r.Platform == platform && r.Kind == kind && r.Target == target).Select(r => r.Installer).ToArray(),
                CurrentInstaller = Newest(releases, platform, kind, target)?.Installer.InstallPath
            }));
    }

    private static Release? Newest(List<Release> releases, Platform platform, ReleaseKind kind, Target target) =>
        releases.Where(r => r.Platform == platform && r.Kind == kind && r.Target == target).MaxBy(r => r.Version);

    private sealed record Release(Platform Platform, ReleaseKind Kind, Target Target, Version Version, Installer Installer);
}
