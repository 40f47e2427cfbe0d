/*
 * Posts a language report to the language reporting URL, which the base client gets from
 * UseLanguageReportingEndpoint for the current environment. Each call turns the report into HTTP
 * content, adds the API key header and posts it.
 */
using Eltador.Endpoints;
using Eltador.Network;
using Eltador.WebServices;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.LanguageReporting.Client
{
    /// <summary>
    /// Represents an API client for sending language report data.
    /// </summary>
    public partial class LanguageReportClient : ApiClient, ILanguageReportClient
    {
        private readonly IWebServiceEndpoints _endpoints;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageReportClient"/> class.
        /// </summary>
        public LanguageReportClient(IHttpProvider httpProvider, IWebServiceEndpoints endpoints)
            : base(httpProvider, endpoints.UseLanguageReportingEndpoint())
        {
            _endpoints = endpoints;
        }

        public async Task SendReportAsync(LanguageReportData report, CancellationToken cancellationToken = default)
        {
            HttpContent content = await ToHttpContentAsync(report).ConfigureAwait(false);

            // The key goes on this request's content headers, so it is sent only with this one
            // post.
            content.Headers.Add("x-api-key", ApiKey);

            // The response is disposed without being read, and its status is not checked here.
            using (HttpResponseMessage response = await PostAsync(content, cancellationToken: cancellationToken).ConfigureAwait(false))
            {
            }
        }
    }
}
