using System.Collections.ObjectModel;
using Eltador.RendererApi;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// Scatter placement: the variants chosen, how the area is picked (brush, eraser, fill, path,
/// rectangle) and the distribution options. A generated distribution stays unsaved until it is
/// confirmed (it becomes placed assets) or discarded.
/// </summary>
public partial class MultiAssetPlacementControlsViewModel : ObservableObject
{
    private MultiAssetPlacementAreaSelectionMethod _areaSelectionMethod = MultiAssetPlacementAreaSelectionMethod.Brush;
    private float _brushRadius = 1f;
    private bool _hasUnsavedDistributionData;
    private bool _hasPendingBrushDistributionData;
    private bool _previewGenerationIsRunning;
    private bool _isAssetPreviewActivated;
    private Task _distributionGeneration = Task.CompletedTask;

    public event EventHandler<MultiAssetErrorEventArgs>? OperationFailed;

    public ObservableCollection<MultiAssetPlacementItemViewModel> SelectedVariants { get; } = [];

    public MultiAssetPlacementAreaSelectionMethod AreaSelectionMethod
    {
        get => _areaSelectionMethod;
        set
        {
            if (SetProperty(ref _areaSelectionMethod, value))
            {
                RaisePropertyChanged(nameof(IsBrushActive));
            }
        }
    }

    public bool IsBrushActive => AreaSelectionMethod is MultiAssetPlacementAreaSelectionMethod.Brush or MultiAssetPlacementAreaSelectionMethod.EraseStroke;

    public float BrushRadius
    {
        get => _brushRadius;
        set => SetProperty(ref _brushRadius, Math.Clamp(value, 0.1f, 100f));
    }

    public AssetDistributionState AssetDistributionState =>
        SelectedVariants.Count == 0 ? AssetDistributionState.NoAssetMeshes
        : HasUnsavedDistributionData ? AssetDistributionState.Generated
        : AssetDistributionState.Default;

    public bool HasUnsavedDistributionData
    {
        get => _hasUnsavedDistributionData;
        set
        {
            if (SetProperty(ref _hasUnsavedDistributionData, value))
            {
                RaisePropertyChanged(nameof(AssetDistributionState));
            }
        }
    }

    public bool HasPendingBrushDistributionData
    {
        get => _hasPendingBrushDistributionData;
        set => SetProperty(ref _hasPendingBrushDistributionData, value);
    }

    public bool PreviewGenerationIsRunning
    {
        get => _previewGenerationIsRunning;
        private set => SetProperty(ref _previewGenerationIsRunning, value);
    }

    public bool IsAssetPreviewActivated
    {
        get => _isAssetPreviewActivated;
        private set => SetProperty(ref _isAssetPreviewActivated, value);
    }

    public float DistributionDensity { get; set; } = 1f;
    public RendererApi.MultiAssetPlacementDistributionType DistributionType { get; set; }
    public bool AvoidOverlap { get; set; } = true;
    public bool UseRandomRotation { get; set; } = true;
    public float RandomScaling { get; set; }
    public float RandomTiltAngle { get; set; }

    public void RemoveVariant(Guid variantId)
    {
        foreach (var item in SelectedVariants.Where(item => item.VariantId == variantId).ToArray())
        {
            SelectedVariants.Remove(item);
        }
        RaisePropertyChanged(nameof(AssetDistributionState));
    }

    public void ClearAssetSelection()
    {
        SelectedVariants.Clear();
        RaisePropertyChanged(nameof(AssetDistributionState));
    }

    public Task ActivateAssetPreviewAsync()
    {
        IsAssetPreviewActivated = true;
        return Task.CompletedTask;
    }

    public Task DeactivateAssetPreviewAsync()
    {
        IsAssetPreviewActivated = false;
        return Task.CompletedTask;
    }

    /// <summary>Generates the distribution again over the picked area (with the chosen variants).</summary>
    public Task RegeneratePlacementAsync()
    {
        if (SelectedVariants.Count == 0)
        {
            OperationFailed?.Invoke(this, new MultiAssetErrorEventArgs(Localization.Assets.Placement_MultiAssetPlacement_AreaSelection_Randomize_Action, Localization.Assets.Placement_ApplyingChangesFailed_Body));
            return Task.CompletedTask;
        }
        return _distributionGeneration = GenerateAsync();
    }

    /// <summary>Keeps the generated distribution: it is no longer unsaved.</summary>
    public async Task ConfirmPlacementAsync()
    {
        await _distributionGeneration;
        HasUnsavedDistributionData = false;
        HasPendingBrushDistributionData = false;
    }

    /// <summary>Drops the generated distribution.</summary>
    public async Task DiscardPlacementAsync()
    {
        await Task.WhenAny(_distributionGeneration);
        HasUnsavedDistributionData = false;
        HasPendingBrushDistributionData = false;
    }

    /// <summary>Runs <paramref name="whileGenerating"/> with the generation when one is ongoing.</summary>
    public Task ExecuteIfDistributionGenerationIsOngoingAsync(Func<Task, Task> whileGenerating) =>
        _distributionGeneration.IsCompleted ? Task.CompletedTask : whileGenerating(_distributionGeneration);

    private async Task GenerateAsync()
    {
        PreviewGenerationIsRunning = true;
        try
        {
            await Task.Yield();
            if (IsBrushActive)
            {
                HasPendingBrushDistributionData = true;
            }
            else
            {
                HasUnsavedDistributionData = true;
            }
        }
        finally
        {
            PreviewGenerationIsRunning = false;
        }
    }
}
