using Eltador.Authentication;
using Eltador.Panorama.Dto;
using Eltador.WebServices;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Eltador.Panorama.Client
{
    /// <summary>
    /// Client for online panoramas, account panoramas, image transfer and migration.
    /// </summary>
    public interface IPanoramaClient
    {
        Task<OngoingPanoramaRequest> RequestOnlinePanoramaUploadAsync(PanoramaMetaData panoramaMetaData);

        Task DeleteOnlinePanoramaAsync(string deleteLink);
        
        Task<ICollection<PanoramaServerStateData>> RequestServerStateDataAsync(ICollection<Guid> guids);
        
        // Account panorama management
        
        Task<AccountPanoramaUploadData> RequestAccountPanoramaUploadAsync();
        
        Task<AccountPanoramaServerStateData> FinishAccountPanoramaUploadAsync(AccountPanoramaMetaData panoramaMetadata);

        Task<AccountPanoramaServerStateData> GetAccountPanoramaAsync(Guid guid);

        Task<ICollection<AccountPanoramaServerStateData>> GetAllAccountPanoramasAsync(CancellationToken cancellationToken = default);

        Task<byte[]> DownloadImageAsync(string imageUrl);
        
        Task<bool> DeleteAccountPanoramaAsync(Guid panoramaGuid);

        Task<AccountPanoramaUploadData> RequestAccountPanoramaReplaceAsync(Guid targetGuid);

        Task<AccountPanoramaServerStateData> FinishAccountPanoramaReplaceAsync(
            AccountPanoramaReplaceRequest panoramaReplaceRequest);

        Task UploadPanoramaImageAsync(byte[] fileData, string uploadUrl, IProgress<ByteCountProgress> progress,
            CancellationToken cancellationToken);

        Task<Uri> MigrateAsync(MigrationRequest request, CancellationToken cancellationToken);

        Task SetExistingMigrationAsync(MigrationUpdateRequest request, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Account calls use the authorized client; upload URLs, delete links and image downloads use
    /// the unauthorized one with absolute URIs.
    /// </summary>
    public class PanoramaClient : ErrorHandlingAuthorizableApiClient, IPanoramaClient
    {
        public PanoramaClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint)
            : base(httpProviders, endpoint, "") { }

        /// <summary>
        /// POST /request_upload
        /// Body: new PanoramaMetaData { LicenseId / UserId }
        /// Result: OngoingPanoramaRequest with view key, view link, delete link and upload URL.
        /// </summary>
        public async Task<OngoingPanoramaRequest> RequestOnlinePanoramaUploadAsync(PanoramaMetaData panoramaMetaData)
        {
            // Sent without authorization; the licence and user ids in the body identify the
            // caller.
            return await this.Unauthorized.PostAsync<OngoingPanoramaRequest>(panoramaMetaData, "request_upload")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes an online panorama by requesting the given delete link.
        /// </summary>
        public async Task DeleteOnlinePanoramaAsync(string deleteLink)
        {
            // Deletion is a GET on the absolute link from OngoingPanoramaRequest; the response
            // status is not checked here.
            using var response = await this.Unauthorized.GetAsync(new Uri(deleteLink)).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks if the panoramas specified via ID array are still available (not deleted from the server).
        /// </summary>
        public async Task<ICollection<PanoramaServerStateData>> RequestServerStateDataAsync(ICollection<Guid> guids)
        {
            // The guids collection is the POST body, so any number of ids travel in one request
            // rather than in the URL.
            return await this.Unauthorized.PostAsync<PanoramaServerStateData[]>(guids, "state").ConfigureAwait(false);
        }

        /// <summary>
        /// Account panorama request to upload a panorama to an account based panorama storage
        /// This call requires that the user using this API is authorized with the API that is specified for member panorama upload.
        /// 
        /// GET account-panorama/request-upload
        /// </summary>
        public async Task<AccountPanoramaUploadData> RequestAccountPanoramaUploadAsync()
        {
            // Step one of an account upload: obtain a guid and upload URLs, upload the images,
            // then call FinishAccountPanoramaUploadAsync.
            return await this.Authorized.GetAsync<AccountPanoramaUploadData>("account-panorama/request-upload")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Account panorama 'finish upload' to send the metadata to the backend
        /// This call requires that the user using this API is authorized with the API that is specified for member panorama upload.
        /// 
        /// POST account-panorama/finish-upload
        /// </summary>
        public async Task<AccountPanoramaServerStateData> FinishAccountPanoramaUploadAsync(
            AccountPanoramaMetaData panoramaMetadata)
        {
            // Sends metadata once the images are uploaded; the server returns the stored state.
            return await this.Authorized
                .PostAsync<AccountPanoramaServerStateData>(panoramaMetadata, "account-panorama/finish-upload")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Get an account panorama
        /// GET /account-panorama/{guid}
        /// </summary>
        public async Task<AccountPanoramaServerStateData> GetAccountPanoramaAsync(Guid guid)
        {
            // The guid is formatted into the path in its default hyphenated form.
            return await this.Authorized
                .GetAsync<AccountPanoramaServerStateData>($"account-panorama/{guid}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Get all account panoramas.
        /// GET account-panorama
        /// </summary>
        public async Task<ICollection<AccountPanoramaServerStateData>> GetAllAccountPanoramasAsync(
            CancellationToken cancellationToken = default)
        {
            // The token lets a long list request be cancelled; the other account calls offer none.
            return await this.Authorized
                .GetAsync<AccountPanoramaServerStateData[]>("account-panorama", cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Download an image from an URL that is returned by the account panorama endpoints.
        /// </summary>
        public async Task<byte[]> DownloadImageAsync(string imageUrl)
        {
            // Image URLs are absolute and fetched without the authorized client.
            using var response = await this.Unauthorized.GetAsync(new Uri(imageUrl)).ConfigureAwait(false);

            // Throws HttpRequestException on a non-success status instead of returning an error
            // body as image bytes.
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Delete an account panorama.
        /// DELETE account-panorama/{panoramaGuid}
        /// </summary>
        public async Task<bool> DeleteAccountPanoramaAsync(Guid panoramaGuid)
        {
            // Returns the boolean result of the authorized delete call.
            return await this.Authorized.DeleteAsync($"account-panorama/{panoramaGuid}").ConfigureAwait(false);
        }

        /// <summary>
        /// Account panorama request to replace an existing panorama on the account based panorama storage
        /// This call requires that the user using this API is authorized with the API that is
        /// specified for member panorama upload.
        ///
        /// GET account-panorama/request-replace/{guid}
        /// </summary>
        public async Task<AccountPanoramaUploadData> RequestAccountPanoramaReplaceAsync(Guid targetGuid)
        {
            // Replace mirrors upload: request URLs for the target, upload images, then call
            // FinishAccountPanoramaReplaceAsync.
            return await this.Authorized
                .GetAsync<AccountPanoramaUploadData>($"account-panorama/request-replace/{targetGuid}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Account panorama 'finish replace' to send the metadata to the backend
        /// This call requires that the user using this API is authorized with the API that is specified for member panorama upload.
        ///
        /// POST account-panorama/finish-replace
        /// </summary>
        public async Task<AccountPanoramaServerStateData> FinishAccountPanoramaReplaceAsync(
            AccountPanoramaReplaceRequest panoramaReplaceRequest)
        {
            // The request's PanoramaGuid names which panorama the new images replace.
            return await this.Authorized
                .PostAsync<AccountPanoramaServerStateData>(panoramaReplaceRequest, "account-panorama/finish-replace")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads an image with progress reporting
        /// </summary>
        public async Task UploadPanoramaImageAsync(byte[] fileData, string uploadUrl, IProgress<ByteCountProgress> progress,
            CancellationToken cancellationToken)
        {
            // uploadUrl must be absolute; new Uri throws UriFormatException for a relative or
            // malformed string.
            var uri = new Uri(uploadUrl);
            // Content type is always image/jpeg, whatever bytes are passed; progress is reported
            // as the body is sent.
            var content = new ProgressReportingByteArrayContent(fileData, progress)
                { Headers = { ContentType = new MediaTypeHeaderValue("image/jpeg") } };

            // The response is disposed after the status check, since no body is read.
            using var response = await Unauthorized.PutAsync(content, uri, cancellationToken).ConfigureAwait(false);
            // A failed upload throws rather than letting the finish step run on missing images.
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Registers a legacy panorama on the account; returns the Location header of the created
        /// resource.
        /// </summary>
        public async Task<Uri> MigrateAsync(MigrationRequest request, CancellationToken cancellationToken)
        {
            using var response = await this.Authorized.PostAsync(request, "panorama-migration", cancellationToken)
                .ConfigureAwait(false);
            // Status is checked first, so Location is read only on success; it can still be null
            // if the server omits it.
            response.EnsureSuccessStatusCode();
            return response.Headers.Location!;
        }

        /// <summary>
        /// The response status is not checked, so a failed update does not throw here.
        /// </summary>
        public async Task SetExistingMigrationAsync(MigrationUpdateRequest request, CancellationToken cancellationToken)
        {
            using var response = await this.Authorized.PutAsync(request, $"panorama-migration/existing", cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
