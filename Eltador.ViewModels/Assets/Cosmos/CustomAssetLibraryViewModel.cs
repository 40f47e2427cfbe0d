using System.Collections.ObjectModel;
using System.ComponentModel;
using Eltador.Cad.Assets;
using Eltador.EltadorSettings;
using Eltador.FileSystem;
using Eltador.ViewModels.Assets.Placement;
using Eltador.ViewModels.RendererAssetLibrary;

namespace Eltador.ViewModels.Assets.Cosmos;

/// <summary>
/// The custom asset library: the assets of the local assets folder, listed by view (all, new) and
/// filtered by category and search text; changing the folder, or the assets in the folder last read
/// (the custom asset editor writing one), suggests a reload.
/// </summary>
public partial class CustomAssetLibraryViewModel : ObservableObject, IDisposable
{
    private readonly ISettingsDataProvider _settingsDataProvider;
    private readonly IAssetPlacementController? _placementController;
    private readonly AssetLibraryAssets? _libraryAssets;
    private readonly IFileSystemProvider? _fileSystem;
    private IFileSystemWatcher? _watcher;
    private AssetSnapshotView _viewMode = AssetSnapshotView.AssetList;
    private AssetLibrarySnapshot? _snapshot;
    private CustomAssetFolder? _folder;

    public CustomAssetLibraryViewModel(ISettingsDataProvider settingsDataProvider, IAssetPlacementController? placementController = null,
        AssetLibraryAssets? libraryAssets = null, IFileSystemProvider? fileSystem = null, MultiAssetPlacementControlsViewModel? multiPlacement = null)
    {
        SelectedAssets = multiPlacement?.SelectedAssets ?? [];
        _settingsDataProvider = settingsDataProvider;
        _placementController = placementController;
        _libraryAssets = libraryAssets;
        _fileSystem = fileSystem;
        FilterState.PropertyChanged += (_, _) => Refilter();
        _settingsDataProvider.CurrentSettingsData.SettingChanged += (_, e) =>
        {
            if (e.SettingType == typeof(Setting.LocalAssetsDirectory))
            {
                RaisePropertyChanged(nameof(LocalAssetsDirectory));
                SuggestReload();
            }
        };
    }

    public event EventHandler<AssetSourceEventArgs>? AssetReloadSuggested;

    public AssetFilterState FilterState { get; } = new();

    /// <summary>The assets picked in the renderer's side panel (for scatter placement): the scatter placement's own.</summary>
    public ObservableCollection<AssetViewModel> SelectedAssets { get; }

    /// <summary>The tiles of the assets that pass the view and the filter.</summary>
    public ObservableCollection<AssetViewModelLazyLoader> AssetSource { get; } = [];

    public AssetSnapshotView ViewMode
    {
        get => _viewMode;
        set
        {
            if (SetProperty(ref _viewMode, value))
            {
                Refilter();
            }
        }
    }

    public AssetLibrarySnapshot? Snapshot
    {
        get => _snapshot;
        private set
        {
            SetProperty(ref _snapshot, value);
            RaisePropertyChanged(nameof(NewVariantsCount));
        }
    }

    public int NewVariantsCount => Snapshot?.Assets.Sum(asset => asset.Variants.Count(variant => variant.IsNew)) ?? 0;

    public IReadOnlyList<AssetPlacementModeViewModel> AvailablePlacementModes =>
        _placementController?.PlacementModes is { Count: > 1 } modes
            ? modes.Select((mode, index) => new AssetPlacementModeViewModel(mode, index == 0)).ToArray()
            : [];

    public string? LocalAssetsDirectory
    {
        get => _settingsDataProvider.CurrentSettingsData.GetValue<Setting.LocalAssetsDirectory, string>() is { Length: > 0 } directory ? directory : null;
        set => _settingsDataProvider.CurrentSettingsData.SetValue<Setting.LocalAssetsDirectory, string>(value ?? string.Empty);
    }

    public void SuggestReload() => AssetReloadSuggested?.Invoke(this, new AssetSourceEventArgs(AssetSourceType.Custom));

    /// <summary>
    /// Reads the local assets folder again. With no folder set the library is empty; a folder that
    /// cannot be read throws (the views show the error).
    /// </summary>
    public async Task UpdateAssetsAsync(CancellationToken cancellationToken)
    {
        var directory = LocalAssetsDirectory;
        if (directory is null)
        {
            _folder = null;
            Snapshot = new AssetLibrarySnapshot([], []);
            Refilter();
            return;
        }
        var folder = new CustomAssetFolder(directory);
        var assets = await Task.Run(() => folder.ReadAssets(cancellationToken), cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();
        var categories = assets
            .Where(asset => asset.Category is not null)
            .GroupBy(asset => asset.Category!.Value)
            .Select(group => new QueryGroupSnapshot(group.Key, folder.CategoryName(group.First()), group.Sum(asset => asset.Variants.Length), group.Key))
            .OrderBy(category => category.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();
        _folder = folder;
        Watch(directory);
        _libraryAssets?.Update(AssetSourceType.Custom, assets);
        Snapshot = new AssetLibrarySnapshot(assets, categories);
        Refilter();
    }

    public void Dispose() => _watcher?.Dispose();

    /// <summary>Follows the files of the folder read last: a file written, added or removed suggests a reload.</summary>
    private void Watch(string directory)
    {
        if (_fileSystem is null || _watcher?.Path == directory)
        {
            return;
        }
        _watcher?.Dispose();
        _watcher = _fileSystem.CreateFileSystemWatcher(directory, "*", WatcherSpecs.IncludeSubdirectories);
        _watcher.Changed += (_, _) => SuggestReload();
        _watcher.Created += (_, _) => SuggestReload();
        _watcher.Deleted += (_, _) => SuggestReload();
        _watcher.Activate();
    }

    private void Refilter()
    {
        AssetSource.Clear();
        foreach (var asset in Snapshot?.Assets ?? [])
        {
            if (ViewMode == AssetSnapshotView.New && !asset.Variants.Any(variant => variant.IsNew))
            {
                continue;
            }
            if (FilterState.Matches(asset))
            {
                AssetSource.Add(new AssetViewModelLazyLoader(asset));
            }
        }
    }
}
