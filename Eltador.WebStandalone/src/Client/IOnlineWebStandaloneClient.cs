/*
 * Web standalone operations for callers without an authorized channel. Upload follows request,
 * send, finish; finishing, listing and deleting take a UserIdentity that names the owner.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Eltador.WebStandalone.Dto;

namespace Eltador.WebStandalone.Client
{
    public interface IOnlineWebStandaloneClient
    {
        Task<UploadPackageTarget> RequestUploadAsync();
        Task UploadAsync(string uploadUrl, byte[] data, IProgress<ByteCountProgress> progress, CancellationToken cancellationToken);

        [SuppressMessage("Design", "CA1054:Uri parameters should not be strings", Justification = "Not going to happen.")]
        Task FinishUploadAsync(Guid packageId, string eltadorVersion, string projectName, UserIdentity userIdentity, CancellationToken cancellationToken);
        /// <summary>
        /// Returns only package ids; GetDetailsManyAsync turns them into details.
        /// </summary>
        Task<ICollection<Guid>> GetUploadIdsAsync(UserIdentity userIdentity);
        Task<PackageDetails> GetDetailsAsync(Guid packageId);
        Task<ICollection<PackageDetails>> GetDetailsManyAsync(IEnumerable<Guid> packageIds);
        Task<Uri> LocatePackageAsync(Guid packageId);
        Task DeleteAsync(Guid packageId, UserIdentity userIdentity);
    }
}
