using Eltador.Account.Authentication;
using Eltador.Panorama.Dto;
using Eltador.ViewModels.Panorama;
using Eltador.WebStandalone.Client;
using Eltador.WebStandalone.Dto;

namespace Eltador.ViewModels.UploadsMigration;

/// <summary>
/// The uploads that can move to the account's cloud: the panoramas uploaded before accounts (kept in
/// the local record with their view key), the galleries recorded then, and, signed in, the
/// account's web exports not yet hosted in the cloud.
/// </summary>
public sealed class UploadsMigrationDataProvider(LocalPanoramas localPanoramas, IAccountWebStandaloneClient webStandaloneClient, IAuthenticationManager authenticationManager)
    : IUploadsMigrationDataProvider
{
    private readonly object                   _lock = new();
    private          Task<MigrationReadyUploadData>? _fetch;
    private          MigrationReadyUploadData? _current;

    public Task<MigrationReadyUploadData> GetAllMigrationDataAsync()
    {
        lock (_lock)
        {
            return _fetch ??= FetchAsync();
        }
    }

    public int GetCurrentMigrationReadyItemsCount() => _current?.TotalCount ?? 0;

    /// <summary>Forgets the fetched counts, so the next call asks again (after a migration).</summary>
    public void Invalidate()
    {
        lock (_lock)
        {
            _fetch = null;
            _current = null;
        }
    }

    public IReadOnlyList<LocalPanorama> GetMigrationReadyPanoramas() => localPanoramas.Panoramas.Where(p => p.OnlineViewKey != null).ToList();

    public IReadOnlyList<PanoramaTour> GetMigrationReadyGalleries() => localPanoramas.Galleries;

    public async Task<IReadOnlyList<PackageDetails>> GetMigrationReadyStandalonesAsync() =>
        authenticationManager.AuthenticationStatus == AuthenticationStatus.Authenticated
            ? (await webStandaloneClient.GetAllAsync()).Where(p => !p.IsHostedInCollaboration).ToList()
            : [];

    private async Task<MigrationReadyUploadData> FetchAsync()
    {
        try
        {
            var data = new MigrationReadyUploadData(GetMigrationReadyPanoramas().Count, GetMigrationReadyGalleries().Count, (await GetMigrationReadyStandalonesAsync()).Count);
            _current = data;
            return data;
        }
        catch
        {
            lock (_lock)
            {
                _fetch = null;
            }
            throw;
        }
    }
}
