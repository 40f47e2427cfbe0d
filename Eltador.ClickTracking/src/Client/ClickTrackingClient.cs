/*
 * Posts a JSON user-action report to the click-tracking endpoint with the API key that matches the
 * current endpoint type, and throws when the reply is not a success status.
 */
using Eltador.Endpoints;
using Eltador.Network;
using Eltador.WebServices;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.ClickTracking.Client;

public class ClickTrackingClient : ApiClient, IClickTrackingClient
{
    private readonly IWebServiceEndpoints _endpoints;
    /// <summary>
    /// Looked up on each access, so every report sends the key for whatever endpoint type is
    /// current at that moment.
    /// </summary>
    private string ApiKey => ClickTrackingWebServiceOptions.ApiKeys[_endpoints.CurrentEndpointType];

    public ClickTrackingClient(IHttpProvider httpProvider, IWebServiceEndpoints endpoints)
        : base(httpProvider, endpoints.UseClickTrackingEndpoint())
    {
        _endpoints = endpoints;
    }

    public async Task SendReportAsync(string userActionReportJson, CancellationToken cancellationToken = default)
    {
        var content = new StringContent(userActionReportJson, Encoding.UTF8, "application/json");
        content.Headers.Add("x-api-key", ApiKey);
        using var response = await PostAsync(content, cancellationToken: cancellationToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }
}
