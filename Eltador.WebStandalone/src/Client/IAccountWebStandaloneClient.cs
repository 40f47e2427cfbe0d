/*
 * Account-level web standalone operations: a three-step upload, replacing one package with
 * another, reading one or all packages, deleting, and migrating.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eltador.WebStandalone.Dto;

namespace Eltador.WebStandalone.Client
{
    public interface IAccountWebStandaloneClient
    {
        Task<UploadPackageTarget> RequestUploadAsync();
        Task UploadAsync(string uploadUrl, byte[] data, IProgress<ByteCountProgress> progress, CancellationToken cancellationToken = default);
        Task<PackageDetails> FinishUploadAsync(Guid packageId, AccountUploadPackageData data, CancellationToken cancellationToken = default);
        Task<PackageDetails> ReplaceUploadAsync(ReplaceAccountPackageRequest request, CancellationToken cancellationToken = default);
        Task<PackageDetails> GetAsync(Guid guid);
        Task<ICollection<PackageDetails>> GetAllAsync();
        Task DeleteAsync(Guid guid);
        /// <summary>
        /// Resolves to the address the service returns for the migrated project.
        /// </summary>
        Task<Uri> MigrateAsync(MigrationRequest request, CancellationToken cancellationToken);
    }
}
