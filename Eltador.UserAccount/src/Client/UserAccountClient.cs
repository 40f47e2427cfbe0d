/*
 * Fetches the license keys of the user behind a bearer token. It builds a GET request for the
 * current user's licenses under the configured endpoint and sends it through the injected HTTP
 * provider. It then reduces the returned JSON list to distinct, non-null key strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Eltador.Network;

using Newtonsoft.Json;

namespace Eltador.UserAccount.Client;

public class UserAccountClient : IUserAccountClient
{
    private readonly IHttpProvider _http;
    private readonly IWebServiceEndpoint _endpoint;

    /// <summary>
    /// Rebuilt on each access relative to the endpoint's base URI, so a base without a trailing
    /// slash would lose its last path segment.
    /// </summary>
    private Uri LicensesUri => new(_endpoint.Uri, "api/v1/licenses/me");

    public UserAccountClient(IHttpProvider http, IWebServiceEndpoint endpoint)
    {
        _http = http;
        _endpoint = endpoint;
    }

    public async Task<string[]> GetAssociatedLicenseKeysAsync(string accessToken)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, LicensesUri)
        {
            Headers =
            {
                Authorization = new AuthenticationHeaderValue("Bearer", accessToken),
                Accept = { new MediaTypeWithQualityHeaderValue("application/json") }
            }
        };

        HttpResponseMessage response;
        try
        {
            response = await _http.SendAsync(request).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // Transport failures are rethrown with status 503 and the original as inner exception,
            // while non-success replies throw from EnsureSuccessStatusCode below.
            throw new HttpRequestException(ex.Message, ex, HttpStatusCode.ServiceUnavailable);
        }
        response.EnsureSuccessStatusCode();

        string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        var licenses = JsonConvert.DeserializeObject<LicensesResponse>(content);

        // Missing keys and duplicates are dropped, so keys ["A", null, "A"] yield ["A"].
        return licenses!.Select(license => license.Key).Where(key => key != null).Distinct().ToArray()!;
    }


    [Serializable]
    class LicensesResponse : List<License>
    {
    }

    [Serializable]
    class License
    {
        public string? Id { get; set; }
        public string? Key { get; set; }
    }
}
