/*
 * Checks an access code against the service. The client sits on the access-groups base path and
 * asks its "state" sub-path whether a code is valid, returning an AccessCodeStateResponse. It
 * takes a single IHttpProvider and, unlike the other clients here, neither calls UseOptions nor
 * goes through Authorized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Eltador.AssetDeployment2.Dto.AccessGroups;
using Eltador.Network;
using Eltador.WebServices;
using Eltador.WebServices.Utils;

namespace Eltador.AssetDeployment2.Client
{
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    public class AccessCodeApiClient : ErrorHandlingApiClient, IAccessCodeApiClient
    {
        public AccessCodeApiClient(IHttpProvider httpProvider, IWebServiceEndpoint endpoint) : base(
            httpProvider, endpoint, @"v2/access-groups/")
        {
        }

        public async Task<AccessCodeStateResponse> GetStateAsync(string? accessCode,
            CancellationToken cancellationToken = default)
        {
            // The code travels as a query parameter, so "ABC" yields the "state" path with
            // accessCode=ABC appended to AbsoluteUri.
            Uri requestUri = UrlBuilder.From(AbsoluteUri).UseRelativePath(@"state")
                .AddQuery(@"accessCode", accessCode)
                .Build();

            return await GetAsync<AccessCodeStateResponse>(requestUri, cancellationToken).ConfigureAwait(false);
        }
    }
}
