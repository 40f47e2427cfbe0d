/*
 * Wraps one HttpClient for the issue service. AuthenticateAsync signs in through the account
 * manager and exchanges its access token for a service token. Every later call sends that token as
 * a bearer header through SendAsync. Reads deserialise JSON in GetAsync; writes send JSON or PNG
 * content. A non-success status throws from SendAsync. Calling a data method before sign-in
 * succeeds, or after RetractAuthentication, throws InvalidOperationException from Token.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Chaos.Accounts.Services;
using Eltador.Endpoints;
using Eltador.ViewModels.BimTrack.DTOs;

namespace Eltador.ViewModels.BimTrack;

/// <summary>
/// The BIM-Track web service: signs in with the user's account (its access token exchanged for a
/// BIM-Track token), then lists the user's hubs and their projects, and reads and writes a project's
/// issues and their screenshots.
/// </summary>
public class BimTrackClient(IWebServiceEndpoint endpoint, IChaosAccountManager accountManager) : IBimTrackClient
{
    /// <summary>
    /// Base addresses per environment; UseBimTrackEndpoint turns these into the endpoint the
    /// constructor receives.
    /// </summary>
    public static EndpointDependant<string> Endpoint { get; } = new()
    {
        Production = "https://api.bimtrack.example/v3/",
        Sandbox = "https://api-sbx.bimtrack.example/v3/",
        Local = "https://localhost:44352/"
    };

    /// <summary>
    /// Request paths are relative and have no leading slash, so they are appended after the base
    /// address's trailing slash instead of replacing its last segment.
    /// </summary>
    private readonly HttpClient _httpClient = new() { BaseAddress = endpoint.Uri };
    private string? _token;

    public bool IsAuthenticated => _token != null;

    public async Task<bool> AuthenticateAsync(CancellationToken cancellationToken)
    {
        // A login is started only when the account is not signed in yet.
        if (accountManager.State != AccountState.Authenticated)
        {
            // The account manager takes the new account on its next poll: wait for its signed-in state.
            var signedIn = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            // Ends the wait on the first signed-in state. Later events change nothing, because
            // TrySetResult does nothing once the task is complete.
            void OnStateChanged(object? sender, AccountStateChangedEventArgs e)
            {
                if (e.State == AccountState.Authenticated)
                {
                    signedIn.TrySetResult();
                }
            }
            // The handler is attached before LoginAsync so that a state change raised during the
            // login is not missed.
            accountManager.StateChanged += OnStateChanged;
            try
            {
                await accountManager.LoginAsync(cancellationToken).ConfigureAwait(false);
                // LoginAsync may return before the state changes. The wait then ends on the event,
                // or on cancellation, which throws OperationCanceledException.
                if (accountManager.State != AccountState.Authenticated)
                {
                    await signedIn.Task.WaitAsync(cancellationToken).ConfigureAwait(false);
                }
            }
            finally
            {
                // The handler is detached in every case, so the manager keeps no reference to this
                // wait.
                accountManager.StateChanged -= OnStateChanged;
            }
        }
        // Without an account token there is nothing to exchange, so the method returns false
        // without calling the service.
        if (accountManager.AccessToken is not { } accountToken)
        {
            return false;
        }
        // The exchange sends the account token itself as the bearer, not a service token.
        using var response = await SendAsync(HttpMethod.Post, "auth/token", accountToken, cancellationToken).ConfigureAwait(false);
        // A reply with a missing or null access token leaves the client signed out.
        _token = (await response.Content.ReadFromJsonAsync<TokenResponse>(cancellationToken).ConfigureAwait(false))?.AccessToken;
        return _token != null;
    }

    public void RetractAuthentication() => _token = null;

    public Task<IReadOnlyList<BimTrackHub>> GetHubsAsync(CancellationToken cancellationToken) =>
        GetListAsync<BimTrackHub>("hubs", cancellationToken);

    public Task<IReadOnlyList<BimTrackProject>> GetProjectsAsync(BimTrackHub hub, CancellationToken cancellationToken) =>
        GetListAsync<BimTrackProject>($"hubs/{hub.Id}/projects", cancellationToken);

    public Task<BimTrackProjectMetadata> GetProjectMetadataAsync(long hubId, long projectId, CancellationToken cancellationToken) =>
        GetAsync<BimTrackProjectMetadata>(ProjectUri(hubId, projectId) + "metadata", cancellationToken);

    public Task<BimTrackIssuePage> GetIssuesAsync(long hubId, long projectId, bool includeArchived, int pageSize, CancellationToken cancellationToken) =>
        GetAsync<BimTrackIssuePage>($"{ProjectUri(hubId, projectId)}issues?includeArchived={includeArchived}&pageSize={pageSize}", cancellationToken);

    public async Task<BimTrackIssueData> SaveIssueAsync(long hubId, long projectId, BimTrackIssueData issue, CancellationToken cancellationToken)
    {
        // Number 0 marks an issue that is not stored yet: it is POSTed to the issue list. Any
        // other number is PUT to its own path; for example, number 42 goes to ".../issues/42".
        var (method, uri) = issue.Number == 0 ? (HttpMethod.Post, "issues") : (HttpMethod.Put, $"issues/{issue.Number}");
        using var response = await SendAsync(method, ProjectUri(hubId, projectId) + uri, Token, cancellationToken, JsonContent.Create(issue)).ConfigureAwait(false);
        // The caller gets the issue as the service returned it, with the stored number.
        return (await response.Content.ReadFromJsonAsync<BimTrackIssueData>(cancellationToken).ConfigureAwait(false))!;
    }

    public async Task DeleteIssueAsync(long hubId, long projectId, long number, CancellationToken cancellationToken)
    {
        // Only the success status is checked; the response body is not read.
        using var response = await SendAsync(HttpMethod.Delete, $"{ProjectUri(hubId, projectId)}issues/{number}", Token, cancellationToken).ConfigureAwait(false);
    }

    public async Task<Guid> UploadSnapshotAsync(long hubId, long projectId, byte[] png, CancellationToken cancellationToken)
    {
        // The PNG bytes are sent raw with an image/png content type, not as JSON.
        var content = new ByteArrayContent(png) { Headers = { ContentType = new MediaTypeHeaderValue("image/png") } };
        using var response = await SendAsync(HttpMethod.Post, ProjectUri(hubId, projectId) + "snapshots", Token, cancellationToken, content).ConfigureAwait(false);
        return (await response.Content.ReadFromJsonAsync<SnapshotResponse>(cancellationToken).ConfigureAwait(false))!.Id;
    }

    public async Task<byte[]> GetSnapshotAsync(long hubId, long projectId, Guid snapshot, CancellationToken cancellationToken)
    {
        using var response = await SendAsync(HttpMethod.Get, $"{ProjectUri(hubId, projectId)}snapshots/{snapshot}", Token, cancellationToken).ConfigureAwait(false);
        return await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Throws instead of sending a request without a token.
    /// </summary>
    private string Token => _token ?? throw new InvalidOperationException("Not signed in to BIM-Track.");

    /// <summary>
    /// For example, hub 3 and project 7 give "hubs/3/projects/7/", to which callers append
    /// "issues", "snapshots" or "metadata".
    /// </summary>
    private static string ProjectUri(long hubId, long projectId) => $"hubs/{hubId}/projects/{projectId}/";

    /// <summary>
    /// A JSON null body gives an empty list instead of null.
    /// </summary>
    private async Task<IReadOnlyList<T>> GetListAsync<T>(string uri, CancellationToken cancellationToken) =>
        await GetAsync<T[]>(uri, cancellationToken).ConfigureAwait(false) ?? [];

    private async Task<T> GetAsync<T>(string uri, CancellationToken cancellationToken)
    {
        using var response = await SendAsync(HttpMethod.Get, uri, Token, cancellationToken).ConfigureAwait(false);
        return (await response.Content.ReadFromJsonAsync<T>(cancellationToken).ConfigureAwait(false))!;
    }

    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, string token, CancellationToken cancellationToken, HttpContent? content = null)
    {
        using var request = new HttpRequestMessage(method, uri) { Content = content };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // EnsureSuccessStatusCode throws HttpRequestException for any non-success code. On success
        // the response is returned open, and each caller disposes it with using.
        return response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Only the access token field of the reply is read.
    /// </summary>
    private sealed record TokenResponse(string? AccessToken);

    private sealed record SnapshotResponse(Guid Id);
}

public static class BimTrackEndpoints
{
    /// <summary>
    /// Extension on the endpoint registry that builds this service's endpoint from the addresses
    /// above.
    /// </summary>
    public static IWebServiceEndpoint UseBimTrackEndpoint(this IWebServiceEndpoints endpoints) => endpoints.CreateEndpoint(BimTrackClient.Endpoint);
}
