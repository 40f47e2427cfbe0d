/*
 * Runs one asset placement at a time. BeginAssetPlacement starts PlaceAsync without waiting;
 * PlaceAsync picks a CAD strategy, builds the placeable asset from the definition and awaits the
 * strategy. The outcome is reported through the Ended or Error events rather than returned, with
 * Started raised just before the strategy runs.
 */
using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets.Placement;

/// <summary>
/// Places assets through the CAD host's placement strategies: the one whose mode the placement names,
/// else the first one (the host's default).
/// </summary>
public class AssetPlacementController(ICadAssets cadAssets) : IAssetPlacementController
{
    /// <summary>
    /// 1 while a placement runs, 0 otherwise; swapped atomically so two concurrent calls cannot
    /// both start.
    /// </summary>
    private int _ongoing;

    public event EventHandler<AssetPlacementEventArgs>? AssetPlacementStarted;
    public event EventHandler<AssetPlacementCompletionEventArgs>? AssetPlacementEnded;
    public event EventHandler<AssetPlacementErrorEventArgs>? AssetPlacementError;

    public bool IsPlacementOngoing => Volatile.Read(ref _ongoing) != 0;

    public IReadOnlyList<AssetPlacementMode> PlacementModes =>
        cadAssets.PlacementStrategies
            .Select(strategy => new AssetPlacementMode(strategy.PlacementMode ?? string.Empty, strategy.DisplayName))
            .ToArray();

    public void BeginAssetPlacement(AssetPlacementEventArgs placement) => _ = PlaceAsync(placement);

    /// <summary>Runs one placement to its end and reports it through the events.</summary>
    public async Task PlaceAsync(AssetPlacementEventArgs placement)
    {
        // A second placement does not wait for or replace the first; it only raises Error.
        if (Interlocked.Exchange(ref _ongoing, 1) != 0)
        {
            AssetPlacementError?.Invoke(this, new AssetPlacementErrorEventArgs(new InvalidOperationException("An asset placement is already ongoing.")));
            return;
        }
        try
        {
            var strategies = cadAssets.PlacementStrategies;
            // A placement without a mode, or whose mode name no strategy has, falls back to the
            // first strategy. No strategies at all throws, which the catch reports as Error.
            var strategy = strategies.FirstOrDefault(s => s.PlacementMode == placement.PlacementMode?.PlacementName && placement.PlacementMode is not null)
                           ?? strategies.FirstOrDefault()
                           ?? throw new InvalidOperationException("The CAD host offers no way to place assets.");
            var definition = placement.Definition;
            var asset = new PlaceableAsset
            {
                Id = definition.Id,
                Name = definition.Name,
                AssetSource = placement.SourceType,
                Points = definition.Outline?.Points ?? [],
                TriangleIndices = definition.Outline?.TriangleIndices ?? [],
            };
            AssetPlacementStarted?.Invoke(this, placement);
            var result = await strategy.PlaceAssetAsync(asset, null);
            // Cleared before the events are raised, so their handlers can start the next
            // placement.
            Volatile.Write(ref _ongoing, 0);
            if (result.ReportError)
            {
                AssetPlacementError?.Invoke(this, new AssetPlacementErrorEventArgs(new InvalidOperationException(result.ErrorMessage ?? "The asset could not be placed.")));
                return;
            }
            // Succeeded false means the user cancelled. An error the strategy reports goes to
            // Error instead, and no Ended is raised.
            AssetPlacementEnded?.Invoke(this, new AssetPlacementCompletionEventArgs(definition, result.Succeeded));
        }
        catch (Exception ex)
        {
            Volatile.Write(ref _ongoing, 0);
            AssetPlacementError?.Invoke(this, new AssetPlacementErrorEventArgs(ex));
        }
    }
}
