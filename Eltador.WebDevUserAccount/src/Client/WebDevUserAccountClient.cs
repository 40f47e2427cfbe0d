/*
 * Talks to a user-account web service over HTTP through an injected provider, resolving each
 * request path against the endpoint's base URI. AuthenticateAsync posts the credentials as JSON
 * and yields an access token, which the other two methods send as a Bearer header to fetch license
 * keys or to verify the token. Where the send itself is wrapped, transport failures are rethrown
 * as StatusCodeHttpRequestException with ServiceUnavailable, and unsuccessful replies are rethrown
 * as the same type carrying the real response status. IsValidAsync reports 401 as false rather
 * than as an error.
 */
using Eltador.Network;
using Eltador.WebServices;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.WebDevUserAccount.Client
{
    public class WebDevUserAccountClient : IWebDevUserAccountClient
    {
        private readonly IHttpProvider _http;
        private readonly IWebServiceEndpoint _endpoint;

        /// <summary>
        /// Resolved on each access. Standard Uri combination keeps the base path only when the base
        /// ends in a slash; otherwise the last segment is replaced by the relative path.
        /// </summary>
        private Uri LoginUri => new Uri(_endpoint.Uri, "api/login/app");
        private Uri LicensesUri => new Uri(_endpoint.Uri, "api/users/licenses");
        private Uri VerificationUri => new Uri(_endpoint.Uri, "api/users/verify-token");

        public WebDevUserAccountClient(IHttpProvider http, IWebServiceEndpoint endpoint)
        {
            _http = http;
            _endpoint = endpoint;
        }

        /// <summary>
        /// Returns null instead of throwing when the service answers with a non-success status, so
        /// callers must check for null; otherwise the token is read from the Token field of the
        /// JSON body.
        /// </summary>
        public async Task<string> AuthenticateAsync(string login, string password, CancellationToken cancellationToken = default)
        {
            HttpResponseMessage response;
            try
            {
                response = await _http.PostJsonAsync(LoginUri, new { login, password }, cancellationToken)
                                      .ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // With no response to read a status from, the exception is given
                // ServiceUnavailable.
                throw new StatusCodeHttpRequestException(ex, HttpStatusCode.ServiceUnavailable);
            }

            using HttpResponseMessage ownedResponse = response;

            // From here on, the response is disposed on every exit by the using declaration above,
            // including this early null return.
            if (!response.IsSuccessStatusCode)
                return null;

            string content = await response.Content.ReadAsStringAsync(cancellationToken)
                                            .ConfigureAwait(false);

            return JsonConvert.DeserializeObject<LoginResponse>(content).Token;
        }

        /// <summary>
        /// Expects a token such as one from AuthenticateAsync and a JSON array of license objects
        /// in reply, of which only the keys are returned. Duplicates are removed before nulls, so
        /// keys A, A, null yield just A.
        /// </summary>
        public async Task<string[]> GetAssociatedLicenseKeysAsync(string accessToken)
        {
            // create request (adding the access token header)
            var request = new HttpRequestMessage(HttpMethod.Get, LicensesUri)
            {
                Headers =
                {
                    Authorization =
                        new AuthenticationHeaderValue("Bearer", accessToken),

                    Accept =
                    {
                        new MediaTypeWithQualityHeaderValue("application/json"),
                    },
                },
            };

            // send the request
            HttpResponseMessage response;
            try
            {
                response = await _http.SendAsync(request)
                                      .ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                throw new StatusCodeHttpRequestException(ex, HttpStatusCode.ServiceUnavailable);
            }

            // check that the response is successful
            try
            {
                // Non-success statuses, such as 401 for a rejected token, are rethrown with that
                // real status so callers can tell them apart from transport failures marked
                // ServiceUnavailable.
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new StatusCodeHttpRequestException(ex, response.StatusCode);
            }

            // deserialize the response body as a license key array
            return (from license in JsonConvert.DeserializeObject<LicensesResponse>(
                               await response.Content
                                             .ReadAsStringAsync()
                                             .ConfigureAwait(false))
                    select license.Key)
                    .Distinct()
                    .Where(key => key != null)
                    .ToArray();
        }

        /// <summary>
        /// Returns false only for 401 Unauthorized and true for any success status; every other
        /// status throws.
        /// </summary>
        public async Task<bool> IsValidAsync(string accessToken)
        {
            // create request (adding the access token header)
            var request = new HttpRequestMessage(HttpMethod.Get, VerificationUri)
            {
                Headers =
                {
                    Authorization =
                        new AuthenticationHeaderValue("Bearer", accessToken),

                    Accept =
                    {
                        new MediaTypeWithQualityHeaderValue("application/json"),
                    },
                },
            };

            // send the request
            HttpResponseMessage response = await _http.SendAsync(request)
                                                      .ConfigureAwait(false);

            // check for unauthorized access
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                return false;

            // check that the response is successful
            try
            {
                // For example, a 500 reply throws StatusCodeHttpRequestException carrying 500
                // instead of returning false.
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new StatusCodeHttpRequestException(ex, response.StatusCode);
            }

            return true;
        }

        /// <summary>
        /// Shape of the login reply as read by Newtonsoft; only Token is read by this class.
        /// </summary>
        [Serializable]
        private class LoginResponse
        {
            public string Token { get; set; }
            public bool HasAccount { get; set; }
        }

        /// <summary>
        /// Derives from List&lt;License&gt; so that a top-level JSON array deserializes straight
        /// into it.
        /// </summary>
        [Serializable]
        private class LicensesResponse : System.Collections.Generic.List<License>
        {
            public LicensesResponse() { }
        }

        [Serializable]
        private class License
        {
            public string Id { get; set; }
            public string Key { get; set; }
        }
    }
}
