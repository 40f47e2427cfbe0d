using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Eltador.Cad.Assets;
using Eltador.RendererApi;
using Eltador.ViewModels.Assets;
using GlmSharp;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// Scatter placement: the variants chosen, how the area is picked (brush, eraser, fill, path,
/// rectangle) and the distribution options. A generated distribution stays unsaved until it is
/// confirmed (it becomes placed assets, pending in the scene until they are applied) or discarded.
/// The area is picked on the renderer's ground (<see cref="PickAreaAsync"/>): a brush or path stroke covers
/// the discs of the brush radius along it, an erase stroke takes those discs out again, any other
/// method covers the rectangle between the stroke's first and last points. The distribution puts
/// one asset a cell of 1 m² / density: the cells' centres (grid), a random point of each cell
/// (jitter), or as many random points of the area (random; kept half a cell apart when overlap is
/// avoided), each a variant drawn among the chosen ones.
/// </summary>
public partial class MultiAssetPlacementControlsViewModel : ObservableObject
{
    private readonly AssetsSceneModel? _assets;
    private readonly List<(dvec2 Centre, double Radius)> _brushed = [];
    private readonly List<(dvec2 Centre, double Radius)> _erased = [];
    private (dvec2 Min, dvec2 Max)? _rectangle;
    private List<AssetPlaceholder> _distribution = [];
    private int _seed = Random.Shared.Next();
    private MultiAssetPlacementAreaSelectionMethod _areaSelectionMethod = MultiAssetPlacementAreaSelectionMethod.Brush;
    private float _brushRadius = 1f;
    private bool _hasUnsavedDistributionData;
    private bool _hasPendingBrushDistributionData;
    private bool _previewGenerationIsRunning;
    private bool _isAssetPreviewActivated;
    private Task _distributionGeneration = Task.CompletedTask;

    public MultiAssetPlacementControlsViewModel(AssetsSceneModel? assets = null)
    {
        _assets = assets;
        SelectedAssets.CollectionChanged += OnSelectedAssetsChanged;
    }

    public event EventHandler<MultiAssetErrorEventArgs>? OperationFailed;

    /// <summary>The assets picked among the library's tiles; their default variants are scattered.</summary>
    public ObservableCollection<AssetViewModel> SelectedAssets { get; } = [];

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
        : HasUnsavedDistributionData ? AssetDistributionState.Default
        : AssetDistributionState.NoDistribution;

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

    /// <summary>The assets of the generated distribution, not yet confirmed.</summary>
    public IReadOnlyList<AssetPlaceholder> Distribution => _distribution;

    public float DistributionDensity { get; set; } = 1f;
    public RendererApi.MultiAssetPlacementDistributionType DistributionType { get; set; }
    public bool AvoidOverlap { get; set; } = true;
    public bool UseRandomRotation { get; set; } = true;
    public float RandomScaling { get; set; }
    public float RandomTiltAngle { get; set; }

    public void RemoveVariant(Guid variantId)
    {
        foreach (var asset in SelectedAssets.Where(asset => asset.DefaultVariant.VariantId == variantId).ToArray())
        {
            SelectedAssets.Remove(asset);
        }
    }

    public void ClearAssetSelection() => SelectedAssets.Clear();

    /// <summary>
    /// The renderer's ground points of a stroke on its surface (metres, Y up) pick the area with the
    /// current method; the distribution is generated again over it.
    /// </summary>
    public Task PickAreaAsync(IReadOnlyList<dvec3> stroke)
    {
        var points = stroke.Select(point => new dvec2(point.x, point.z)).ToArray();
        if (AreaSelectionMethod is MultiAssetPlacementAreaSelectionMethod.Brush or MultiAssetPlacementAreaSelectionMethod.Path)
        {
            _rectangle = null;
            _brushed.AddRange(points.Select(point => (point, (double)BrushRadius)));
        }
        else if (AreaSelectionMethod is MultiAssetPlacementAreaSelectionMethod.EraseStroke)
        {
            _erased.AddRange(points.Select(point => (point, (double)BrushRadius)));
        }
        else
        {
            ClearArea();
            _rectangle = (new dvec2(Math.Min(points[0].x, points[^1].x), Math.Min(points[0].y, points[^1].y)),
                new dvec2(Math.Max(points[0].x, points[^1].x), Math.Max(points[0].y, points[^1].y)));
        }
        return _distributionGeneration = GenerateAsync();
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
        _seed = Random.Shared.Next();
        return _distributionGeneration = GenerateAsync();
    }

    /// <summary>Keeps the generated distribution: its assets are placed in the scene (pending changes) and the area is cleared.</summary>
    public async Task ConfirmPlacementAsync()
    {
        await _distributionGeneration;
        foreach (var placeholder in _distribution)
        {
            _assets?.AddPlacedAsset(placeholder);
        }
        ClearArea();
        SetDistribution([]);
    }

    /// <summary>Drops the generated distribution and its area.</summary>
    public async Task DiscardPlacementAsync()
    {
        await Task.WhenAny(_distributionGeneration);
        ClearArea();
        SetDistribution([]);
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
            var variants = SelectedVariants.ToArray();
            var outlines = new Dictionary<Guid, AssetOutline>();
            foreach (var variant in variants)
            {
                outlines[variant.VariantId] = await variant.VariantViewModel.StaticData.GetOutlineAsync(variant.VariantId);
            }
            var random = new Random(_seed);
            var distribution = new List<AssetPlaceholder>();
            foreach (var position in variants.Length == 0 || _assets is null ? [] : Positions(random))
            {
                var variant = variants[random.Next(variants.Length)];
                var tiltAxis = random.NextDouble() * 2 * Math.PI;
                var transformation = dmat4.Translate(new dvec3(position.x, 0, position.y))
                                     * dmat4.Rotate(random.NextDouble() * Math.PI / 180 * RandomTiltAngle, new dvec3(Math.Cos(tiltAxis), 0, Math.Sin(tiltAxis)))
                                     * dmat4.Rotate(UseRandomRotation ? random.NextDouble() * 2 * Math.PI : 0, dvec3.UnitY)
                                     * dmat4.Scale(1 + (random.NextDouble() * 2 - 1) * RandomScaling / 100);
                distribution.Add(new AssetPlaceholder(_assets!, variant.Source, variant.VariantId, variant.Name)
                {
                    Outline = outlines[variant.VariantId],
                    Transformation = transformation,
                });
            }
            SetDistribution(distribution);
        }
        finally
        {
            PreviewGenerationIsRunning = false;
        }
    }

    /// <summary>The ground positions (x, z) of the distribution over the picked area.</summary>
    private List<dvec2> Positions(Random random)
    {
        var discs = _brushed.Select(disc => (Min: disc.Centre - new dvec2(disc.Radius, disc.Radius), Max: disc.Centre + new dvec2(disc.Radius, disc.Radius)));
        var bounds = (_rectangle is { } rectangle ? [rectangle] : discs).ToArray();
        if (bounds.Length == 0)
        {
            return [];
        }
        dvec2 min = new(bounds.Min(b => b.Min.x), bounds.Min(b => b.Min.y)), max = new(bounds.Max(b => b.Max.x), bounds.Max(b => b.Max.y));
        var cell = 1 / Math.Sqrt(Math.Max(DistributionDensity, 0.01f));
        var positions = new List<dvec2>();
        if (DistributionType is MultiAssetPlacementDistributionType.Random)
        {
            var count = (int)Math.Round((max.x - min.x) * (max.y - min.y) / (cell * cell));
            for (var i = 0; i < count; i++)
            {
                var point = new dvec2(min.x + random.NextDouble() * (max.x - min.x), min.y + random.NextDouble() * (max.y - min.y));
                if (!AvoidOverlap || positions.All(other => Distance(other, point) >= cell / 2))
                {
                    positions.Add(point);
                }
            }
        }
        else
        {
            for (var x = min.x; x < max.x; x += cell)
            {
                for (var y = min.y; y < max.y; y += cell)
                {
                    positions.Add(DistributionType is MultiAssetPlacementDistributionType.Jitter
                        ? new dvec2(x + random.NextDouble() * cell, y + random.NextDouble() * cell)
                        : new dvec2(x + cell / 2, y + cell / 2));
                }
            }
        }
        return positions.Where(IsInArea).ToList();
    }

    private bool IsInArea(dvec2 point) =>
        (_rectangle is { } rectangle
            ? point.x >= rectangle.Min.x && point.x <= rectangle.Max.x && point.y >= rectangle.Min.y && point.y <= rectangle.Max.y
            : _brushed.Any(disc => Distance(disc.Centre, point) <= disc.Radius))
        && !_erased.Any(disc => Distance(disc.Centre, point) <= disc.Radius);

    private static double Distance(dvec2 a, dvec2 b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    private void ClearArea()
    {
        _rectangle = null;
        _brushed.Clear();
        _erased.Clear();
    }

    private void SetDistribution(List<AssetPlaceholder> distribution)
    {
        _distribution = distribution;
        HasUnsavedDistributionData = distribution.Count > 0;
        HasPendingBrushDistributionData = distribution.Count > 0;
    }

    /// <summary>The chosen variants follow the picked assets (marked selected); a picked area gets a new distribution of them.</summary>
    private void OnSelectedAssetsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (var item in SelectedVariants)
        {
            item.VariantViewModel.IsSelected = false;
        }
        SelectedVariants.Clear();
        foreach (var asset in SelectedAssets)
        {
            asset.DefaultVariant.IsSelected = true;
            SelectedVariants.Add(new MultiAssetPlacementItemViewModel(asset.DefaultVariant, asset.Source));
        }
        RaisePropertyChanged(nameof(AssetDistributionState));
        if (_rectangle is not null || _brushed.Count > 0)
        {
            _distributionGeneration = GenerateAsync();
        }
    }
}
