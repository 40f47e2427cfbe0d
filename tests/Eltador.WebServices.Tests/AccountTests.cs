/*
 * Checks the two account clients against the server that StandInFixture starts on loopback, and
 * against a port where nothing listens. Known tokens or credentials yield licence keys, and
 * unknown ones fail with Unauthorized. A closed port is turned into ServiceUnavailable by both
 * clients, though each throws its own exception type.
 */
using System.Net;
using Eltador.Endpoints;
using Eltador.Network;
using Eltador.UserAccount;
using Eltador.UserAccount.Client;
using Eltador.WebDevUserAccount;
using Eltador.WebDevUserAccount.Client;

namespace Eltador.WebServices.Tests;

public class AccountTests(StandInFixture fixture) : IClassFixture<StandInFixture>
{
    [Fact]
    public async Task UserAccountListsDistinctLicenceKeys()
    {
        var client = new UserAccountClient(fixture.Http, fixture.Endpoints.UseUserAccountEndpoint());
        // The keys come back as a list in this order, with no repeats.
        Assert.Equal(["AAAA-1111", "BBBB-2222"], await client.GetAssociatedLicenseKeysAsync("account-token-1"));
        var refused = await Assert.ThrowsAsync<HttpRequestException>(() => client.GetAssociatedLicenseKeysAsync("nobody"));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
    }

    [Fact]
    public async Task WebDevLoginGivesATokenForLicencesAndVerification()
    {
        var client = new WebDevUserAccountClient(fixture.Http, fixture.Endpoints.UseWebDevUserAccountEndpoint());
        // A wrong password yields a null token, not an exception.
        Assert.Null(await client.AuthenticateAsync("dev@example.test", "wrong"));
        var token = await client.AuthenticateAsync("dev@example.test", "correct horse");

        Assert.Equal(["DEV-0001", "DEV-0002"], await client.GetAssociatedLicenseKeysAsync(token));
        Assert.True(await client.IsValidAsync(token));
        Assert.False(await client.IsValidAsync("forged"));
        // The web-dev client throws StatusCodeHttpRequestException, while UserAccountClient throws
        // the plain HttpRequestException.
        var refused = await Assert.ThrowsAsync<StatusCodeHttpRequestException>(() => client.GetAssociatedLicenseKeysAsync("forged"));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
    }

    [Fact]
    public async Task UnreachableAccountServiceIsReportedAsUnavailable()
    {
        // Binding port 0 lets the OS pick a free port, and stopping the listener right away leaves
        // that port with nothing listening, so connections to it are refused.
        using var closed = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var endpoints = new WebServicesEndpoints(EndpointType.Production, $"http://127.0.0.1:{port}/");
        var webDev = new WebDevUserAccountClient(fixture.Http, endpoints.UseWebDevUserAccountEndpoint());
        var userAccount = new UserAccountClient(fixture.Http, endpoints.UseUserAccountEndpoint());

        // A refused connection must surface as a ServiceUnavailable status code on the exception.
        var login = await Assert.ThrowsAsync<StatusCodeHttpRequestException>(() => webDev.AuthenticateAsync("a", "b"));
        Assert.Equal(HttpStatusCode.ServiceUnavailable, login.StatusCode);
        var keys = await Assert.ThrowsAsync<HttpRequestException>(() => userAccount.GetAssociatedLicenseKeysAsync("t"));
        Assert.Equal(HttpStatusCode.ServiceUnavailable, keys.StatusCode);
    }
}
