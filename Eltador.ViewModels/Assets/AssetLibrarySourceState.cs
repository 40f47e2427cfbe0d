namespace Eltador.ViewModels.Assets;

/// <summary>Whether the asset library's sources may be changed; the plug-in side turns it off while it reads them.</summary>
public class AssetLibrarySourceState : ObservableObject, IAssetLibrarySourceState
{
    private bool _canChangeAssetLibrarySourceConfiguration = true;

    public bool CanChangeAssetLibrarySourceConfiguration
    {
        get => _canChangeAssetLibrarySourceConfiguration;
        set => SetProperty(ref _canChangeAssetLibrarySourceConfiguration, value);
    }
}
