using Eltador.Authentication;
using Eltador.Endpoints;
using Eltador.Http;
using WebServicesStandIn;

namespace Eltador.WebServices.Tests;

/// <summary>
/// The web services stand-in on a free loopback port, and the clients' setting pointing at it.
/// </summary>
public sealed class StandInFixture : IAsyncLifetime
{
    public StandInServer Server { get; private set; } = null!;

    public WebServicesEndpoints Endpoints { get; private set; } = null!;

    public HttpProvider Http { get; } = new(null);

    public IHttpProviders Providers(string? token) => new HttpProviders(Http, _ => Task.FromResult(token));

    public async Task InitializeAsync()
    {
        Server = await StandInServer.StartAsync("http://127.0.0.1:0");
        Endpoints = new WebServicesEndpoints(EndpointType.Production, Server.BaseAddress.ToString());
    }

    public async Task DisposeAsync() => await Server.DisposeAsync();
}
