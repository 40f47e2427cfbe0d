/*
 * Pairs the asset being placed with an optional placement mode, both fixed at construction and
 * exposed read-only.
 */
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Placement;

namespace Eltador.Views.Assets.Cosmos;

/// <summary>
/// Contains data for asset placement
/// </summary>
public class AssetPlacementContext
{
	public AssetPlacementContext(AssetViewModel asset, AssetPlacementMode? mode = null)
	{
		Asset = asset;
		Mode = mode;
	}

	public AssetViewModel Asset { get; }
	public AssetPlacementMode? Mode { get; }
}
