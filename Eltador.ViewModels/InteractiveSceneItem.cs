namespace Eltador.ViewModels;

/// <summary>An item of the renderer's scene the user can pick (a placed asset, a light): its id and how logs name it.</summary>
public partial class InteractiveSceneItem(long id, string logDescription)
{
    public long Id { get; } = id;

    public string LogDescription { get; } = logDescription;

    public override string ToString() => LogDescription;
}
