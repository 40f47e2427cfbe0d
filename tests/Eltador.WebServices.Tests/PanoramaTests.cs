/*
 * Takes the panorama clients through their server round trips. An online panorama is uploaded,
 * queried and deleted. An account panorama is uploaded, finished, listed, downloaded, replaced and
 * deleted. A legacy online panorama is migrated into the account. Uploads take steps: a request
 * returns upload URLs, the bytes are sent to them, and for account panoramas a finish call stores
 * the metadata. Client builds a PanoramaClient for a token, user-a unless given, so visibility
 * between users can be checked.
 */
using Eltador.Panorama;
using Eltador.Panorama.Client;
using Eltador.Panorama.Dto;
using Eltador.WebServices.Errors;

namespace Eltador.WebServices.Tests;

public class PanoramaTests(StandInFixture fixture) : IClassFixture<StandInFixture>
{
    private PanoramaClient Client(string? token = "user-a") =>
        new(fixture.Providers(token), fixture.Endpoints.UsePanoramaEndpoint());

    [Fact]
    public async Task OnlinePanoramaIsUploadedThenReportedThenDeleted()
    {
        var client = Client();
        // The request returns the upload URL plus the view key and delete link used later.
        var request = await client.RequestOnlinePanoramaUploadAsync(new PanoramaMetaData { LicenseId = "", UserId = "u1" });
        var reports = new List<ByteCountProgress>();
        // The last progress report must show all 100000 bytes sent out of 100000.
        await client.UploadPanoramaImageAsync(new byte[100_000], request.UploadUrl, new SyncProgress(reports), default);
        Assert.Equal(new ByteCountProgress(100_000, 100_000), reports[^1]);

        // States come back in request order: the uploaded key is valid and marked trial, the
        // random Guid is not valid.
        var states = await client.RequestServerStateDataAsync([request.ViewKey, Guid.NewGuid()]);
        Assert.Equal([true, false], states.Select(s => s.IsValid));
        Assert.True(states.First().IsTrial);

        await client.DeleteOnlinePanoramaAsync(request.DeleteLink);
        // The legacy client runs without a token and takes keys as strings. It must report the
        // deleted panorama as deleted and the unknown key as invalid, and it returns an empty
        // result for an empty key list.
        var legacy = new LegacyPanoramaClient(fixture.Providers(null), fixture.Endpoints.UseLegacyPanoramaEndpoint());
        var legacyStates = (await legacy.GetPanoramaStatesAsync([request.ViewKey.ToString(), "unknown"])).ToList();
        Assert.True(legacyStates[0].IsDeleted);
        Assert.False(legacyStates[1].IsValid);
        Assert.Empty(await legacy.GetPanoramaStatesAsync([]));
    }

    [Fact]
    public async Task AccountPanoramaIsUploadedListedDownloadedReplacedAndDeleted()
    {
        var client = Client();
        var upload = await client.RequestAccountPanoramaUploadAsync();
        // No progress object is given here; image and thumbnail go to separate URLs from the same
        // request.
        await client.UploadPanoramaImageAsync([1, 2, 3], upload.ImageUploadUrl, null!, default);
        await client.UploadPanoramaImageAsync([4], upload.ThumbnailUploadUrl, null!, default);
        var stored = await client.FinishAccountPanoramaUploadAsync(new AccountPanoramaMetaData
            { PanoramaGuid = upload.Guid, LicenseId = "L1", Title = "Hall", Width = 4096, Height = 2048, Camera = new PanoramaCamera { Yaw = 90 } });
        Assert.Equal("Hall", (await client.GetAccountPanoramaAsync(upload.Guid)).Title);
        Assert.Contains(await client.GetAllAccountPanoramasAsync(), p => p.PanoramaGuid == upload.Guid);
        Assert.Equal([1, 2, 3], await client.DownloadImageAsync(stored.ImageDownloadUrl));
        // A client with another token sees none of these panoramas.
        Assert.Empty(await Client("user-b").GetAllAccountPanoramasAsync());

        // Replacing takes the same request, upload and finish steps, and the new size and bytes
        // replace the old ones.
        var replace = await client.RequestAccountPanoramaReplaceAsync(upload.Guid);
        await client.UploadPanoramaImageAsync([9, 9], replace.ImageUploadUrl, null!, default);
        await client.UploadPanoramaImageAsync([8], replace.ThumbnailUploadUrl, null!, default);
        var replaced = await client.FinishAccountPanoramaReplaceAsync(new AccountPanoramaReplaceRequest
            { PanoramaGuid = upload.Guid, Width = 8192, Height = 4096, ProjectName = "P2" });
        Assert.Equal(8192, replaced.Width);
        Assert.Equal([9, 9], await client.DownloadImageAsync(replaced.ImageDownloadUrl));

        // Delete returns true the first time and false once the panorama is gone, and a later get
        // fails with NotFound.
        Assert.True(await client.DeleteAccountPanoramaAsync(upload.Guid));
        Assert.False(await client.DeleteAccountPanoramaAsync(upload.Guid));
        var error = await Assert.ThrowsAsync<ApiClientException>(() => client.GetAccountPanoramaAsync(upload.Guid));
        Assert.Equal(ApiErrorKind.NotFound, error.Error.Kind);
    }

    [Fact]
    public async Task LegacyPanoramaMigratesToTheAccount()
    {
        var client = Client();
        var online = await client.RequestOnlinePanoramaUploadAsync(new PanoramaMetaData { LicenseId = "L1" });
        // Migration takes the legacy view key as DeletionGuid and returns a location URI whose
        // last segment is the new account panorama's Guid.
        var location = await client.MigrateAsync(new MigrationRequest
            { DeletionGuid = online.ViewKey, Title = "Old", Width = 10, Height = 5, Thubmnail = [7] }, default);
        var migrated = await client.GetAccountPanoramaAsync(Guid.Parse(location.Segments[^1]));
        Assert.Equal("Old", migrated.Title);
        Assert.Equal([7], await client.DownloadImageAsync(migrated.ThumbnailDownloadUrl));
        // After migrating, the legacy panorama is reported as deleted.
        Assert.True((await client.RequestServerStateDataAsync([online.ViewKey])).Single().IsDeleted);

        var other = Guid.NewGuid();
        // The mapping from the old Guid to the existing account panorama is checked directly in
        // the server's store.
        await client.SetExistingMigrationAsync(new MigrationUpdateRequest { OldPanoramaGuid = other, ExistingPanoramaGuid = migrated.PanoramaGuid }, default);
        Assert.Equal(migrated.PanoramaGuid, fixture.Server.Store.PanoramaMigrations[other]);
    }

    /// <summary>
    /// Adds each report to the list on the calling thread, so the final report can be checked right
    /// after the upload returns.
    /// </summary>
    private sealed class SyncProgress(List<ByteCountProgress> reports) : IProgress<ByteCountProgress>
    {
        public void Report(ByteCountProgress value) => reports.Add(value);
    }
}
