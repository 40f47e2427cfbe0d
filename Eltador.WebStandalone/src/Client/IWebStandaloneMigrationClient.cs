/*
 * Contract for migrating a batch of web standalone packages by guid, with per-guid success
 * results.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eltador.WebStandalone.Dto;

namespace Eltador.WebStandalone.Client
{
    public interface IWebStandaloneMigrationClient
    {
        Task<IEnumerable<ChaosMigrationResult>> MigrateAsync(IEnumerable<System.Guid> guids, CancellationToken cancellationToken = default);
    }
}
