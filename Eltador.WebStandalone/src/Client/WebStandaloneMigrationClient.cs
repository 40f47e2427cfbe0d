/*
 * Sends a batch of package guids through the Authorized accessor and returns the results the
 * service gives, each pairing a guid with a success flag.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eltador.Authentication;
using Eltador.WebServices;
using Eltador.WebStandalone.Dto;

namespace Eltador.WebStandalone.Client
{
    public class WebStandaloneMigrationClient : ErrorHandlingAuthorizableApiClient, IWebStandaloneMigrationClient
    {
        /// <summary>
        /// This base call gets a non-empty third argument, where the other clients pass an empty
        /// string.
        /// </summary>
        public WebStandaloneMigrationClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint) : base(httpProviders, endpoint, "chaos-webstandalone-migration")
        { }

        public Task<IEnumerable<ChaosMigrationResult>> MigrateAsync(IEnumerable<System.Guid> guids, CancellationToken cancellationToken = default) 
            => Authorized.PostAsync<IEnumerable<ChaosMigrationResult>>(guids, "migrate-range", cancellationToken);
    }
}
