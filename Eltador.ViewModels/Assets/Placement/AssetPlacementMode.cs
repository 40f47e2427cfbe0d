namespace Eltador.ViewModels.Assets.Placement;

/// <summary>A way the CAD host places an asset (its placement strategy's mode name and display name).</summary>
public partial record AssetPlacementMode(string PlacementName, string DisplayName);
