using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.RendererAssetLibrary;
using GlmSharp;

namespace Eltador.ViewModels;

/// <summary>
/// The placed assets of the renderer's scene as the asset library edits them: the active tool, the
/// selection, and the changes (placements, modifications, deletions) pending until they are applied to the CAD model
/// or discarded.
/// </summary>
public partial class AssetsSceneModel : ObservableObject
{
    private readonly IAssetOperationApplier _applier;
    private readonly List<IAssetOperation> _pendingChanges = [];
    private AssetInteractionTool? _activeTool;
    private bool _isProcessingPendingChanges;
    private AssetPlaceholder? _placeholder;
    private long _lastItemId;

    public AssetsSceneModel(IAssetOperationApplier? applier = null)
    {
        _applier = applier ?? new CadAssetOperationApplier();
        SelectedAssets.CollectionChanged += (sender, e) => SelectedAssetsChanged?.Invoke(sender, e);
    }

    public event EventHandler<NotifyCollectionChangedEventArgs>? SelectedAssetsChanged;

    public AssetInteractionTool? ActiveTool
    {
        get => _activeTool;
        set => SetProperty(ref _activeTool, value);
    }

    public ObservableCollection<InteractiveSceneItem> SelectedAssets { get; } = [];

    public IReadOnlyList<IAssetOperation> PendingChanges
    {
        get
        {
            lock (_pendingChanges)
            {
                return [.. _pendingChanges];
            }
        }
    }

    public bool HasPendingChanges => PendingChanges.Count > 0;

    public bool IsProcessingPendingChanges
    {
        get => _isProcessingPendingChanges;
        private set => SetProperty(ref _isProcessingPendingChanges, value);
    }

    /// <summary>Whether an asset placeholder follows the mouse to be placed.</summary>
    public bool IsPlaceholderTransformActive => _placeholder is not null;

    /// <summary>The asset placeholder following the mouse to be placed; null while none is.</summary>
    public AssetPlaceholder? Placeholder => _placeholder;

    public long NextItemId() => Interlocked.Increment(ref _lastItemId);

    /// <summary>Starts placing one asset variant: its placeholder follows the mouse until it is placed or cancelled.</summary>
    public Task BeginSingleAssetPlacementAsync(AssetModelKey key, Func<AssetPlaceholder> createPlaceholder)
    {
        _placeholder = createPlaceholder();
        RaisePropertyChanged(nameof(IsPlaceholderTransformActive));
        return Task.CompletedTask;
    }

    /// <summary>Puts the placeholder down where it is: its creation becomes a pending change.</summary>
    public void CompletePlaceholderTransform()
    {
        if (Interlocked.Exchange(ref _placeholder, null) is { } placeholder)
        {
            AddPendingChange(new CreateAssetOperation(placeholder));
            RaisePropertyChanged(nameof(IsPlaceholderTransformActive));
        }
    }

    /// <summary>Moves the placeholder being placed to a point (renderer space), keeping its turn and size.</summary>
    public void MovePlaceholder(dvec3 position)
    {
        if (_placeholder is { } placeholder)
        {
            var transformation = placeholder.Transformation;
            (transformation.m30, transformation.m31, transformation.m32) = (position.x, position.y, position.z);
            placeholder.Transformation = transformation;
        }
    }

    public void CancelPlaceholderTransform()
    {
        if (Interlocked.Exchange(ref _placeholder, null) is not null)
        {
            RaisePropertyChanged(nameof(IsPlaceholderTransformActive));
        }
    }

    /// <summary>Deletes the items from the scene: each deletion is a pending change, and they leave the selection.</summary>
    public void InteractiveAssetDelete(IReadOnlyCollection<InteractiveSceneItem> items)
    {
        foreach (var item in items.ToArray())
        {
            AddPendingChange(new DeleteAssetOperation(item));
            SelectedAssets.Remove(item);
        }
    }

    /// <summary>Applies the pending changes to the CAD model; returns the ones that failed (all of them without a CAD session).</summary>
    public async Task<IList<(IAssetOperation, Exception)>> ApplyChangesAsync(IProgress<int> progress)
    {
        var operations = PendingChanges;
        IsProcessingPendingChanges = true;
        try
        {
            var errors = await _applier.ApplyAsync(operations, progress);
            lock (_pendingChanges)
            {
                _pendingChanges.RemoveAll(operations.Contains);
            }
            RaisePropertyChanged(nameof(PendingChanges));
            RaisePropertyChanged(nameof(HasPendingChanges));
            return errors;
        }
        finally
        {
            IsProcessingPendingChanges = false;
        }
    }

    public void DiscardChanges()
    {
        lock (_pendingChanges)
        {
            foreach (var modification in _pendingChanges.OfType<ModifyAssetOperation>())
            {
                modification.Placeholder.Transformation = modification.OriginalTransformation;
            }
            _pendingChanges.Clear();
        }
        CancelPlaceholderTransform();
        RaisePropertyChanged(nameof(PendingChanges));
        RaisePropertyChanged(nameof(HasPendingChanges));
    }

    private void AddPendingChange(IAssetOperation operation)
    {
        lock (_pendingChanges)
        {
            _pendingChanges.Add(operation);
        }
        RaisePropertyChanged(nameof(PendingChanges));
        RaisePropertyChanged(nameof(HasPendingChanges));
    }
}
