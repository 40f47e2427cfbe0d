/*
 * Reads the active account and the agent status from the local account agent, and asks it to sign
 * a user in or out. All calls go through one ApiClient built over a wrapper around the unauthenticated
 * HTTP provider. Every request therefore first waits for the token manager and then carries its
 * current bearer token. The endpoint supplies the agent's base address.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autofac.Features.AttributeFilters;
using Chaos.Accounts.Ula.Dto;
using Chaos.WebServices;
using Chaos.WebServices.Endpoints;
using Authorization = Chaos.WebServices.Authorization;

namespace Chaos.Accounts.Ula.Client;

public sealed class UlaApiClient(
    [KeyFilter(Authorization.NoAuthorization)] IHttpProvider httpProvider,
    IUlaTokenManager ulaTokenManager,
    IEndpoint endpoint) : IUlaApiClient
{
    private readonly ApiClient _apiClient = new(
        new UlaAuthenticatedHttpProvider(httpProvider, ulaTokenManager),
        endpoint,
        UlaWebServiceOptions.ApiClientOptions);

    public async Task<ActiveAccountResponse> GetActiveAccountAsync(CancellationToken cancellationToken = default)
    {
        return await _apiClient.GetAsync<ActiveAccountResponse>("api/v1/active_account", cancellationToken: cancellationToken).ConfigureAwait(false);
    }

    public async Task<StatusResponse> GetStatusAsync(CancellationToken cancellationToken = default)
    {
        return await _apiClient.GetAsync<StatusResponse>("api/v1/status", cancellationToken: cancellationToken).ConfigureAwait(false);
    }

    public async Task LoginAsync(LoginAccountRequest request, CancellationToken cancellationToken = default)
    {
        await _apiClient.PostAsync("api/v1/login", request, cancellationToken: cancellationToken).ConfigureAwait(false);
    }

    public async Task LogoutAsync(LogoutAccountRequest request, CancellationToken cancellationToken = default)
    {
        await _apiClient.PostAsync("api/v1/logout", request, cancellationToken: cancellationToken).ConfigureAwait(false);
    }
}
