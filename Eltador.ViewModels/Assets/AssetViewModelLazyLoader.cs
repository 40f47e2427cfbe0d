/*
 * Wraps an asset's data so a tile can bind to Value before it is loaded. The first read of Value,
 * or the first call to LoadAsync, starts one shared load. The result or the failure arrives later
 * through property change notifications.
 */
namespace Eltador.ViewModels.Assets;

/// <summary>An asset tile's data, loaded when first asked for; <see cref="LoadError"/> holds a failed load.</summary>
public partial class AssetViewModelLazyLoader : ObservableObject
{
    private readonly Func<Task<AssetViewModel>> _load;
    private AssetViewModel? _value;
    private Exception? _loadError;
    /// <summary>
    /// Kept after the first start, so the load runs at most once and a failed load is not retried.
    /// </summary>
    private Task? _loading;

    public AssetViewModelLazyLoader(Func<Task<AssetViewModel>> load)
    {
        _load = load;
    }

    public AssetViewModelLazyLoader(AssetViewModel value)
    {
        _load = () => Task.FromResult(value);
        _value = value;
    }

    public AssetViewModel? Value
    {
        get
        {
            _loading ??= LoadAsync();
            return _value;
        }
        private set => SetProperty(ref _value, value);
    }

    public Exception? LoadError
    {
        get => _loadError;
        private set => SetProperty(ref _loadError, value);
    }

    public Task LoadAsync() => _loading ??= LoadCoreAsync();

    private async Task LoadCoreAsync()
    {
        if (_value is not null)
        {
            return;
        }
        try
        {
            Value = await _load();
        }
        catch (Exception ex)
        {
            LoadError = ex;
        }
    }
}
