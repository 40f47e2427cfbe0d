/*
 * Read-only client for languages under "v2/languages/", written out by hand rather than inherited
 * from ReadOnlyApiClient. Every Guid-based lookup goes through the virtual FilterAsync, which
 * loads all pages from the virtual PageAsync, the one place that calls the "paged" sub-path.
 * Culture lookups and the key query use their own sub-paths instead. Overriding PageAsync
 * therefore changes GetAsync(Guid), GetRangeAsync(Guid), FilterAsync and GetAllAsync at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eltador.Authentication;
using Eltador.Localization.Dto.Languages;
using Eltador.WebServices;
using Eltador.WebServices.Errors;
using Eltador.WebServices.Filters.Model;
using Newtonsoft.Json.Serialization;

namespace Eltador.AssetDeployment2.Client
{
    public class LanguageApiClient :
        ErrorHandlingAuthorizableApiClient,
        ILanguageApiClient
    {
        public LanguageApiClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint) : base(
            httpProviders, endpoint, @"v2/languages/")
        {
            UseOptions(AssetDeploymentWebServiceOptions.ApiClientOptions);
        }

        /// <summary>
        /// Looks a single language up by Guid through a full filtered load rather than a direct
        /// request by key.
        /// </summary>
        public async Task<LanguageResponse> GetAsync(Guid guid, CancellationToken cancellationToken = default)
        {
            FilterLanguageRequest filter = new FilterLanguageRequest {Guids = guid};

            ICollection<LanguageResponse> languageResponses = await FilterAsync(filter, cancellationToken)
                .ConfigureAwait(false);

            // Exactly one match is required: zero matches and two or more matches both fall
            // through to the exception below.
            if (languageResponses.Count == 1)
                return languageResponses.First();

            // The error carries the filter as a JSON token built with a serializer from
            // Options.SerializerSettings, plus the requested type name, so the caller can see what
            // was searched for.
            throw new ApiClientException(new ApiError
            {
                Kind = ApiErrorKind.FilterNotFound,
                Context = new FilterNotFoundContext
                {
                    RequestedFilter =
                        Newtonsoft.Json.Linq.JToken.FromObject(filter,
                            Newtonsoft.Json.JsonSerializer.Create(Options.SerializerSettings)),
                    RequestedType = nameof(LanguageResponse)
                },
                Message = $"An element of type {nameof(LanguageResponse)} matching the filter expression could not be found."
            }, null);
        }

        public virtual Task<LanguageResponse> GetAsync(CultureInfo isoCode, CancellationToken cancellationToken = default)
        {
            // The culture's Name becomes the relative path, so "de-DE" reads the "de-DE" sub-path.
            // isoCode must not be null, since Name is read from it directly.
            return Authorized.GetAsync<LanguageResponse>(isoCode.Name, cancellationToken);
        }

        public async Task<ICollection<LanguageResponse>> GetRangeAsync(IEnumerable<Guid> guids,
            CancellationToken cancellationToken = default)
        {
            // All Guids go into one filter, so a single paged load answers the whole range.
            FilterLanguageRequest filter = new FilterLanguageRequest {Guids = new OneOrMany<Guid>(guids)};

            return await FilterAsync(filter, cancellationToken).ConfigureAwait(false);
        }

        public virtual Task<ICollection<LanguageResponse>> GetRangeAsync(IEnumerable<CultureInfo> languages,
            CancellationToken cancellationToken = default)
        {
            // The cultures are posted as the request body to "filtered/range" rather than sent as
            // a filter, so this overload does not pass through FilterAsync.
            return Authorized.PostAsync<ICollection<LanguageResponse>>(languages, @"filtered/range",
                cancellationToken);
        }

        public virtual Task<ICollection<Guid>> GetKeysAsync(FilterLanguageRequest? filter,
            CancellationToken cancellationToken = default)
        {
            // Returns only the matching Guids, posted to "filtered/keys"; a null filter is passed
            // on as is.
            return Authorized.PostAsync<ICollection<Guid>>(filter, "filtered/keys", cancellationToken);
        }

        public virtual async Task<ICollection<LanguageResponse>> GetAllAsync(
            CancellationToken cancellationToken = default)
        {
            // PageOptions.LoadAll asks for every page, and only the Values of the result are kept.
            // The null argument picks the filter overload of PageAsync.
            PaginationResult<LanguageResponse> response = await PageAsync(null, PageOptions.LoadAll, cancellationToken)
                .ConfigureAwait(false);

            return response.Values;
        }

        public virtual async Task<ICollection<LanguageResponse>> FilterAsync(FilterLanguageRequest? filter,
            CancellationToken cancellationToken = default)
        {
            PaginationResult<LanguageResponse> response =
                await PageAsync(filter, PageOptions.LoadAll, cancellationToken).ConfigureAwait(false);

            return response.Values;
        }

        public async Task<PaginationResult<LanguageResponse>> PageAsync(PageOptions pageOptions,
            CancellationToken cancellationToken = default)
        {
            // An unfiltered page is the filtered overload called with a null filter.
            return await PageAsync(null, pageOptions, cancellationToken).ConfigureAwait(false);
        }

        public virtual async Task<PaginationResult<LanguageResponse>> PageAsync(FilterLanguageRequest? filter,
            PageOptions pageOptions,
            CancellationToken cancellationToken = default)
        {
            return await Authorized
                .GetPagedAsync<FilterLanguageRequest, LanguageResponse>(filter, pageOptions, @"paged",
                    cancellationToken).ConfigureAwait(false);
        }
    }
}
