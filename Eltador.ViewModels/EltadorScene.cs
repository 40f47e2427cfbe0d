using Eltador.Cad.FlatWorld;

namespace Eltador.ViewModels;

/// <summary>The scene the renderer shows: the flat world handed to it.</summary>
public partial class EltadorScene
{
    public IFlatWorldHandle? FlatWorldHandle { get; set; }
}
