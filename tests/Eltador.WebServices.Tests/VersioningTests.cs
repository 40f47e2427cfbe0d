/*
 * Queries the versioning client for updates, latest versions and installers on the shared server.
 * A newer release is offered with its notifications. Clients already on the latest version, and
 * Mac at version 1.0, get null. Alpha users are offered an alpha build even at the latest release
 * version. Client creates a new VersioningClient on each access.
 */
using Eltador.Versioning;
using Eltador.Versioning.Client;
using Eltador.Versioning.Dto;

namespace Eltador.WebServices.Tests;

public class VersioningTests(StandInFixture fixture) : IClassFixture<StandInFixture>
{
    private VersioningClient Client => new(fixture.Http, fixture.Endpoints.UseVersioningEndpoint());

    [Fact]
    public async Task NewerReleaseIsOffered()
    {
        // Version, kind and importance of the offered update are checked together as one tuple.
        var update = await Client.GetUpdateDataAsync(new UpdateDataRequest { Platform = Platform.Win, CurrentVersion = "26.0.0", HostProgramName = "Sketchup" });
        Assert.Equal(("26.1.0", ReleaseKind.Release, true), (update.Version, update.Kind, update.IsImportant));
        Assert.Contains("Faster exports", update.Notifications!);

        var alpha = await Client.GetUpdateDataAsync(new UpdateDataRequest { Platform = Platform.Win, CurrentVersion = "26.1.0", IsAlphaUser = true });
        Assert.Equal(ReleaseKind.Alpha, alpha.Kind);
    }

    [Fact]
    public async Task UpToDateGetsNoUpdate()
    {
        // Already having 26.1.0 on Windows, or asking for Mac at 1.0, yields null.
        Assert.Null(await Client.GetUpdateDataAsync(new UpdateDataRequest { Platform = Platform.Win, CurrentVersion = "26.1.0" }));
        Assert.Null(await Client.GetUpdateDataAsync(new UpdateDataRequest { Platform = Platform.Mac, CurrentVersion = "1.0" }));
    }

    [Fact]
    public async Task LatestVersionAndInstallers()
    {
        Assert.Equal("26.1.0", await Client.GetLatestVersionAsync(Platform.Win, ReleaseKind.Release, Target.Sketchup));
        // A target with no release yields an empty string, not null.
        Assert.Equal("", await Client.GetLatestVersionAsync(Platform.Win, ReleaseKind.Release, Target.Rhino));
        Assert.Equal("26.1.0", (await Client.GetLatestInstallersAsync(Platform.Win, ReleaseKind.Release, Target.Sketchup)).VersionString);
        var installers = await Client.GetInstallersAsync(Platform.Win, ReleaseKind.Release, Target.Sketchup);
        // Of the 2 installers listed, GetCurrentInstaller returns the one for 26.1.0.
        Assert.Equal((2, "26.1.0"), (installers.Installers!.Length, installers.GetCurrentInstaller()!.VersionString));
        // A response without an installers list has no current installer.
        Assert.Null(new InstallerCollection { CurrentInstaller = installers.CurrentInstaller }.GetCurrentInstaller());
    }
}
