namespace Eltador.ViewModels.Assets;

/// <summary>A pending change of a placed asset (create, modify, delete) the scene applies to the CAD model.</summary>
public partial interface IAssetOperation
{
    InteractiveSceneItem Item { get; }
}
