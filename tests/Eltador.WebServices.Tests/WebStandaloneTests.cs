/*
 * Integration tests run the standalone web-package clients against a shared fixture server. One is
 * an online client that passes a licence and user identity on each call; the other is an account
 * client built from the fixture's providers for "user-a". Each package goes through three steps:
 * request an upload target, send bytes to its URL, then finish with metadata. The tests then check
 * listing, lookup, replacement, migration and deletion, and the replacement test also reads the
 * fixture's in-memory store directly.
 */
using Eltador.WebServices.Errors;
using Eltador.WebStandalone;
using Eltador.WebStandalone.Client;
using Eltador.WebStandalone.Dto;

namespace Eltador.WebServices.Tests;

public class WebStandaloneTests(StandInFixture fixture) : IClassFixture<StandInFixture>
{
    private static readonly UserIdentity Owner = new("licence one", "user one");

    /// <summary>
    /// Each access builds a new client, but packages persist in the class-wide fixture across
    /// accesses and tests.
    /// </summary>
    private OnlineWebStandaloneClient Online => new(fixture.Http, fixture.Endpoints.UseWebStandaloneEndpoint());

    private AccountWebStandaloneClient Account => new(fixture.Providers("user-a"), fixture.Endpoints.UseWebStandaloneEndpoint());

    private async Task<Guid> UploadOnlineAsync(string projectName)
    {
        var target = await Online.RequestUploadAsync();
        await Online.UploadAsync(target.UploadUrl, [1, 2, 3], null!, default);
        await Online.FinishUploadAsync(target.Id, "26.1", projectName, Owner, default);
        return target.Id;
    }

    [Fact]
    public async Task OnlinePackageIsUploadedListedAndDeletedByItsOwner()
    {
        var id = await UploadOnlineAsync("My Project");
        Assert.Contains(id, await Online.GetUploadIdsAsync(Owner));
        var details = await Online.GetDetailsAsync(id);
        Assert.Equal("My Project", details.ProjectName);
        Assert.Equal(new Uri(details.ViewLink), await Online.LocatePackageAsync(id));
        // The random second id matches nothing, so only the uploaded package comes back.
        Assert.Single(await Online.GetDetailsManyAsync([id, Guid.NewGuid()]));

        // Sharing the licence is not enough: a different user id must be refused.
        await Assert.ThrowsAsync<HttpRequestException>(() => Online.DeleteAsync(id, new UserIdentity("licence one", "someone else")));
        await Online.DeleteAsync(id, Owner);
        Assert.Equal(ApiErrorKind.NotFound, (await Assert.ThrowsAsync<ApiClientException>(() => Online.GetDetailsAsync(id))).Error.Kind);
    }

    [Fact]
    public async Task AccountPackageIsUploadedReplacedMigratedAndDeleted()
    {
        async Task<PackageDetails> UploadAsync(string title)
        {
            var target = await Account.RequestUploadAsync();
            await Account.UploadAsync(target.UploadUrl, [4, 5], null!);
            return await Account.FinishUploadAsync(target.Id, new AccountUploadPackageData { ProjectName = "P", EltadorVersion = "26.1", Title = title });
        }

        var first = await UploadAsync("first");
        var second = await UploadAsync("second");
        // Replacing keeps the source id but takes the target's content, so "first" now holds the
        // title "second" and the target id disappears from the listing.
        Assert.Equal(first.Id, (await Account.ReplaceUploadAsync(new ReplaceAccountPackageRequest { SourceGuid = first.Id, TargetGuid = second.Id })).Id);
        Assert.Equal("second", fixture.Server.Store.Packages[first.Id].Title);
        Assert.Equal([first.Id], (await Account.GetAllAsync()).Select(p => p.Id));

        var online = await UploadOnlineAsync("anonymous");
        var location = await Account.MigrateAsync(new MigrationRequest { ProjectGuid = online, UserId = Owner.UserId }, default);
        // The last segment of the returned location is the migrated package's id, which equals the
        // original online id.
        Assert.Equal(online, (await Account.GetAsync(Guid.Parse(location.Segments[^1]))).Id);

        await Account.DeleteAsync(first.Id);
        // Only the migrated package remains once the replaced one is deleted.
        Assert.Equal([online], (await Account.GetAllAsync()).Select(p => p.Id));
    }
}
