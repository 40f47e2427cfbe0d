/*
 * Calls the web standalone service through the plain error-handling base, with no authorized
 * accessor. The owner of a package is named only by licenseId and userId query values, built by
 * GetAuthenticationParameters for finishing, listing and deleting. An upload goes in three steps:
 * RequestUploadAsync gets a target, UploadAsync PUTs zip bytes to its absolute UploadUrl, and
 * FinishUploadAsync names the package by id with version, project name and owner. Reads of one or
 * many packages and locating a package need no identity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Eltador.Network;
using Eltador.WebServices;
using Eltador.WebStandalone.Dto;

namespace Eltador.WebStandalone.Client
{
    public class OnlineWebStandaloneClient : ErrorHandlingApiClient, IOnlineWebStandaloneClient
    {
        public OnlineWebStandaloneClient(IHttpProvider httpProvider, IWebServiceEndpoint endpoint) : base(httpProvider, endpoint, "")
        { }


        public Task<UploadPackageTarget> RequestUploadAsync()
        {
            // The target is fetched with a bodyless POST.
            return PostAsync<UploadPackageTarget>(null, "request_upload");
        }

        public async Task UploadAsync(string uploadUrl, byte[] data, IProgress<ByteCountProgress> progress, CancellationToken cancellationToken)
        {
            using var content = new ProgressReportingByteArrayContent(data, progress)
            {
                Headers = {ContentType = new MediaTypeHeaderValue("application/zip")}
            };

            // uploadUrl must be absolute, or the Uri constructor throws. A -1 ms timeout equals
            // Timeout.InfiniteTimeSpan, meaning no limit. A non-2xx status throws
            // HttpRequestException.
            using var response = await PutAsync(content, new Uri(uploadUrl, UriKind.Absolute), cancellationToken, 
                                                TimeSpan.FromMilliseconds(System.Threading.Timeout.Infinite)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        [SuppressMessage("Globalization", "CA1307:Specify StringComparison for clarity", Justification = "Not part of .net standard 2.0")]
        public async Task FinishUploadAsync(Guid packageId, string eltadorVersion, string projectName, UserIdentity userIdentity,
                                            CancellationToken cancellationToken)
        {
            // eltadorVersion must not be null, since EscapeDataString throws on null. A null
            // projectName is sent as an empty value.
            var escapedEltadorVersion = Uri.EscapeDataString(eltadorVersion);
            var escapedProjectName = Uri.EscapeDataString(projectName ?? "");
            var authenticationParameters = GetAuthenticationParameters(userIdentity);
            // Example:
            // finish_upload/{id}/?licenseId=L&userId=U&eltadorVersion=1.0&projectName=My%20Project.
            var uri = $"finish_upload/{packageId}/?{authenticationParameters}&eltadorVersion={escapedEltadorVersion}&projectName={escapedProjectName}";
            // The POST has no body because every value is in the query string; a non-2xx status
            // throws HttpRequestException.
            using var response = await PostAsync(null, uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task DeleteAsync(Guid packageId, UserIdentity userIdentity)
        {
            // Deletion uses a bodyless POST rather than DELETE, and the owner's identity goes in
            // the query.
            using var response = await PostAsync(null, $"delete/{packageId}?{GetAuthenticationParameters(userIdentity)}").ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public Task<Uri> LocatePackageAsync(Guid packageId)
        {
            return GetAsync<Uri>($"locate/{packageId}");
        }

        public Task<PackageDetails> GetDetailsAsync(Guid packageId)
        {
            return GetAsync<PackageDetails>($"details/{packageId}");
        }

        public Task<ICollection<PackageDetails>> GetDetailsManyAsync(IEnumerable<Guid> packageIds)
        {
            // The ids travel as the POST body; the answer is whatever details the service returns
            // for them.
            return PostAsync<ICollection<PackageDetails>>(packageIds, "details");
        }

        public Task<ICollection<Guid>> GetUploadIdsAsync(UserIdentity userIdentity)
        {
            var authenticationParameters = GetAuthenticationParameters(userIdentity);

            return GetAsync<ICollection<Guid>>($"list?{authenticationParameters}");
        }

        /// <summary>
        /// The two values use different encoders: WebUtility.UrlEncode turns a space into '+' and
        /// returns null for null, which becomes an empty licenseId. Uri.EscapeDataString turns a
        /// space into %20 and throws on a null UserId. A null userIdentity throws
        /// NullReferenceException.
        /// </summary>
        private static string GetAuthenticationParameters(UserIdentity userIdentity) => $"licenseId={WebUtility.UrlEncode(userIdentity.LicenseId)}&userId={Uri.EscapeDataString(userIdentity.UserId)}";
    }
}
