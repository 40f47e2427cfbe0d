using System.Net.Http.Headers;
using System.Net.Http.Json;
using Chaos.Accounts.Services;
using Eltador.Endpoints;
using Eltador.ViewModels.BimTrack.DTOs;

namespace Eltador.ViewModels.BimTrack;

/// <summary>
/// The BIM-Track web service: signs in with the user's account (its access token exchanged for a
/// BIM-Track token), then lists the user's hubs and their projects.
/// </summary>
public class BimTrackClient(IWebServiceEndpoint endpoint, IChaosAccountManager accountManager) : IBimTrackClient
{
    public static EndpointDependant<string> Endpoint { get; } = new()
    {
        Production = "https://api.bimtrack.example/v3/",
        Sandbox = "https://api-sbx.bimtrack.example/v3/",
        Local = "https://localhost:44352/"
    };

    private readonly HttpClient _httpClient = new() { BaseAddress = endpoint.Uri };
    private string? _token;

    public bool IsAuthenticated => _token != null;

    public async Task<bool> AuthenticateAsync(CancellationToken cancellationToken)
    {
        if (accountManager.State != AccountState.Authenticated)
        {
            await accountManager.LoginAsync(cancellationToken).ConfigureAwait(false);
        }
        if (accountManager.AccessToken is not { } accountToken)
        {
            return false;
        }
        using var response = await SendAsync(HttpMethod.Post, "auth/token", accountToken, cancellationToken).ConfigureAwait(false);
        _token = (await response.Content.ReadFromJsonAsync<TokenResponse>(cancellationToken).ConfigureAwait(false))?.AccessToken;
        return _token != null;
    }

    public void RetractAuthentication() => _token = null;

    public Task<IReadOnlyList<BimTrackHub>> GetHubsAsync(CancellationToken cancellationToken) =>
        GetListAsync<BimTrackHub>("hubs", cancellationToken);

    public Task<IReadOnlyList<BimTrackProject>> GetProjectsAsync(BimTrackHub hub, CancellationToken cancellationToken) =>
        GetListAsync<BimTrackProject>($"hubs/{hub.Id}/projects", cancellationToken);

    private async Task<IReadOnlyList<T>> GetListAsync<T>(string uri, CancellationToken cancellationToken)
    {
        var token = _token ?? throw new InvalidOperationException("Not signed in to BIM-Track.");
        using var response = await SendAsync(HttpMethod.Get, uri, token, cancellationToken).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<T[]>(cancellationToken).ConfigureAwait(false) ?? [];
    }

    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, string token, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, uri);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        return response.EnsureSuccessStatusCode();
    }

    private sealed record TokenResponse(string? AccessToken);
}

public static class BimTrackEndpoints
{
    public static IWebServiceEndpoint UseBimTrackEndpoint(this IWebServiceEndpoints endpoints) => endpoints.CreateEndpoint(BimTrackClient.Endpoint);
}
