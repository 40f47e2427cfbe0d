namespace Eltador.ViewModels;

public partial class EltadorScene
{
    /// <summary>How the renderer shows the CAD's world.</summary>
    public CadWorldState CadWorld { get; } = new();
}

/// <summary>How the renderer shows the CAD's world: whether the light icons are drawn over it.</summary>
public class CadWorldState : ObservableObject
{
    private bool _showLightIcons = true;

    public bool ShowLightIcons
    {
        get => _showLightIcons;
        set => SetProperty(ref _showLightIcons, value);
    }
}
