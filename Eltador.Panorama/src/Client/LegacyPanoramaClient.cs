/*
 * Fetches server state for a batch of panorama IDs with one unauthenticated GET that puts all the
 * IDs into a single comma-separated path segment. An empty ID collection returns an empty list
 * without contacting the server.
 */
using Eltador.Authentication;
using Eltador.Panorama.Dto;
using Eltador.WebServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Eltador.Panorama.Client
{
    public interface ILegacyPanoramaClient
    {
        Task<IEnumerable<PanoramaServerStateData>> GetPanoramaStatesAsync(ICollection<string> ids);
    }

    public class LegacyPanoramaClient : ErrorHandlingAuthorizableApiClient, ILegacyPanoramaClient
    {
        public LegacyPanoramaClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint)
            : base(httpProviders, endpoint, "") { }

        /// <summary>
        /// GET /state/{ids}
        /// Gets the state of the panoramas specified in the ids parameter.
        /// </summary>
        public async Task<IEnumerable<PanoramaServerStateData>> GetPanoramaStatesAsync(ICollection<string> ids)
        {
            // Returns early so no request is made for a bare "state/" path.
            if (!ids.Any())
                return new List<PanoramaServerStateData>();

            // IDs are joined as given, so {"a","b"} requests "state/a,b"; the returned array is
            // handed back as the enumerable.
            return await this.Unauthorized.GetAsync<PanoramaServerStateData[]>("state/" + string.Join(",", ids))
                .ConfigureAwait(false);
        }
    }
}
