namespace Eltador.ViewModels.MaterialLibrary;

/// <summary>A tile of the library: its id and revision, and its data once loaded.</summary>
public class MaterialDefinitionViewModel(MaterialListing listing) : ObservableObject
{
    private MaterialDefinition? _definition;
    private LoadingState _loadingState;
    private bool _isFavorite;
    private int _appliedTextureCount;
    private int _downloadFinishedTextureCount;

    public Guid Id { get; } = listing.Id;

    public int Revision { get; } = listing.Revision;

    public string? Name => _definition?.Name;

    public LoadingState LoadingState
    {
        get => _loadingState;
        set => SetProperty(ref _loadingState, value);
    }

    public bool IsFavorite
    {
        get => _isFavorite;
        private set => SetProperty(ref _isFavorite, value);
    }

    public int ExpectedTextureCount => _definition?.TextureCount ?? 0;

    public int DownloadFinishedTextureCount
    {
        get => _downloadFinishedTextureCount;
        set => SetProperty(ref _downloadFinishedTextureCount, value);
    }

    public int AppliedTextureCount
    {
        get => _appliedTextureCount;
        set => SetProperty(ref _appliedTextureCount, value);
    }

    public void LoadMetaData(MaterialDefinition definition, bool isFavorite)
    {
        _definition = definition;
        IsFavorite = isFavorite;
        LoadingState = LoadingState.Success;
        RaisePropertyChanged(nameof(Name));
        RaisePropertyChanged(nameof(ExpectedTextureCount));
    }

    /// <summary>Drops the loaded data; the tile loads it again when shown.</summary>
    public void UnloadDefinitionData()
    {
        _definition = null;
        LoadingState = LoadingState.Waiting;
        RaisePropertyChanged(nameof(Name));
        RaisePropertyChanged(nameof(ExpectedTextureCount));
    }

    public override string ToString() => Name ?? string.Empty;
}
