using System.Collections.ObjectModel;
using Chaos.Accounts.Services;
using Eltador.Account.Authentication;
using Eltador.Collections;
using Eltador.Common.Dispatching;
using Eltador.Panorama.Client;
using Eltador.Panorama.Dto;
using Eltador.ViewModels.Panorama;

namespace Eltador.ViewModels.Uploads;

/// <summary>
/// The panoramas of the upload list: those kept on this machine and, signed in, those in the
/// account's cloud; replacing a cloud panorama with a local one.
/// </summary>
public sealed class PanoramaManagementViewModel : ManagementViewModel
{
    private readonly IPanoramaClient      _client;
    private readonly LocalPanoramas       _localPanoramas;
    private readonly IChaosAccountManager _accountManager;
    private          bool                 _supportsCloudModification;

    public PanoramaManagementViewModel(IPanoramaClient client, LocalPanoramas localPanoramas, IChaosAccountManager accountManager, IAuthenticationManager authenticationManager, IDispatcher dispatcher) : base(authenticationManager, dispatcher)
    {
        _client            = client;
        _localPanoramas    = localPanoramas;
        _accountManager    = accountManager;
        FilteredPanoramas  = new FilteredObservableCollectionView<PanoramaViewModel>(Panoramas);
        Panoramas.CollectionChanged += (_, _) => Projects = Panoramas.Select(p => p.Project).Distinct().ToList();
    }

    public ObservableCollection<PanoramaViewModel> Panoramas { get; } = [];

    public FilteredObservableCollectionView<PanoramaViewModel> FilteredPanoramas { get; }

    /// <summary>Whether the account's panoramas could be read at the last refresh, so they can be changed.</summary>
    public bool SupportsCloudModification
    {
        get => _supportsCloudModification;
        private set => SetProperty(ref _supportsCloudModification, value);
    }

    /// <summary>Reloads the local panoramas and, signed in, the account's; a failing service leaves only the local ones.</summary>
    public override async Task RefreshAsync()
    {
        var panoramas = _localPanoramas.Panoramas.Select(p => Create(p, null)).ToList();
        var supportsCloud = false;
        try
        {
            if (IsUserLoggedIn)
            {
                panoramas.AddRange((await _client.GetAllAccountPanoramasAsync()).Where(p => !p.IsDeleted).Select(p => Create(null, p)));
                supportsCloud = true;
            }
        }
        finally
        {
            SupportsCloudModification = supportsCloud;
            Panoramas.Clear();
            foreach (var panorama in panoramas.OrderByDescending(p => p.TimeOfCreation))
            {
                Panoramas.Add(panorama);
            }
        }

        await Task.WhenAll(panoramas.Select(p => p.LoadThumbnailAsync()));
    }

    /// <summary>Puts the local <paramref name="source"/>'s image under the cloud <paramref name="target"/>'s link; the source becomes that cloud panorama.</summary>
    public async Task ReplacePanoramaAsync(PanoramaViewModel source, PanoramaViewModel target, IProgress<ByteCountProgress> progress)
    {
        var local = source.Local ?? throw new InvalidOperationException("Only a local panorama can replace one in the cloud.");
        var targetGuid = target.CloudGuid ?? throw new InvalidOperationException("Only a panorama in the cloud can be replaced.");
        var upload = await _client.RequestAccountPanoramaReplaceAsync(targetGuid);
        await source.UploadImagesAsync(upload, progress);
        var state = await _client.FinishAccountPanoramaReplaceAsync(new AccountPanoramaReplaceRequest
        {
            PanoramaGuid = targetGuid, IsStereo = local.IsStereo, ProjectName = local.ProjectName, UserId = _accountManager.Account?.Id,
            Width = local.Width, Height = local.Height, Camera = local.Camera,
        });
        source.BecomeCloudPanorama(state);
        Panoramas.Remove(target);
    }

    private PanoramaViewModel Create(LocalPanorama? local, AccountPanoramaServerStateData? cloud)
    {
        var panorama = new PanoramaViewModel(_client, _localPanoramas, () => _accountManager.Account?.Id, local, cloud);
        panorama.Deleted += (_, _) => Panoramas.Remove(panorama);
        return panorama;
    }
}
