/*
 * Wraps the account-based web standalone service: each method sends one HTTP call and returns the
 * service's reply as a DTO. The upload types line up as steps: RequestUploadAsync yields an
 * UploadPackageTarget, its UploadUrl is where UploadAsync puts the zip bytes, and its Id is what
 * FinishUploadAsync takes. Requesting and sending the upload go through the base's Unauthorized
 * accessor; every other call uses Authorized.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Eltador.Authentication;
using Eltador.WebServices;
using Eltador.WebStandalone.Dto;

namespace Eltador.WebStandalone.Client
{
    public class AccountWebStandaloneClient : ErrorHandlingAuthorizableApiClient, IAccountWebStandaloneClient
    {
        public AccountWebStandaloneClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint) : base(httpProviders, endpoint, "")
        { }

        public Task<UploadPackageTarget> RequestUploadAsync()
        {
            return Unauthorized.GetAsync<UploadPackageTarget>("account-webstandalone/request-upload");
        }

        public async Task UploadAsync(string uploadUrl, byte[] data, IProgress<ByteCountProgress> progress, CancellationToken cancellationToken = default)
        {
            // The bytes and the caller's progress sink are handed together to
            // ProgressReportingByteArrayContent, and the body is labelled application/zip.
            using var content = new ProgressReportingByteArrayContent(data, progress)
            {
                Headers = { ContentType = new MediaTypeHeaderValue("application/zip") }
            };
            // uploadUrl must be absolute; a relative or null string makes the Uri constructor
            // throw before any request is sent. The timeout of -1 ms equals
            // Timeout.InfiniteTimeSpan, meaning no time limit.
            using var response = await Unauthorized.PutAsync(content, new Uri(uploadUrl, UriKind.Absolute), cancellationToken, TimeSpan.FromMilliseconds(System.Threading.Timeout.Infinite))
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public Task<PackageDetails> FinishUploadAsync(Guid packageId, AccountUploadPackageData data, CancellationToken cancellationToken = default)
        {
            return Authorized.PostAsync<PackageDetails>(data, $"account-webstandalone/finish-upload/{packageId}", cancellationToken);
        }

        public Task<PackageDetails> ReplaceUploadAsync(ReplaceAccountPackageRequest request, CancellationToken cancellationToken = default)
        {
            return Authorized.PutAsync<PackageDetails>(request, $"account-webstandalone/uploads/", cancellationToken);
        }

        public Task<PackageDetails> GetAsync(Guid guid)
        {
            return Authorized.GetAsync<PackageDetails>($"account-webstandalone/{guid}");
        }

        public Task<ICollection<PackageDetails>> GetAllAsync()
        {
            return Authorized.GetAsync<ICollection<PackageDetails>>("account-webstandalone/eltador-and-chaos");
        }

        public Task DeleteAsync(Guid guid)
        {
            return Authorized.DeleteAsync($"account-webstandalone/{guid}");
        }

        public async Task<Uri> MigrateAsync(MigrationRequest request, CancellationToken cancellationToken)
        {
            // A non-2xx status throws HttpRequestException; otherwise the result is the Location
            // header, which is null when the service sends none.
            using var response = await Authorized.PostAsync(request, "webstandalone-migration", cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            return response.Headers.Location;
        }
    }
}
