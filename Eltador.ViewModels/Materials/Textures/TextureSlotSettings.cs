using Eltador.RendererApi;

namespace Eltador.ViewModels.Materials.Textures;

/// <summary>How the renderer reads the slot's image (for a height texture: bump, normal or displacement).</summary>
public class TextureSlotSettings : ObservableObject
{
    private BumpMapKind _mapKind;

    public BumpMapKind MapKind
    {
        get => _mapKind;
        set => SetProperty(ref _mapKind, value);
    }
}

/// <summary>The state of the slot's texture.</summary>
public class TextureState : ObservableObject
{
    private bool _isLoaded;

    public bool IsLoaded
    {
        get => _isLoaded;
        set => SetProperty(ref _isLoaded, value);
    }
}
