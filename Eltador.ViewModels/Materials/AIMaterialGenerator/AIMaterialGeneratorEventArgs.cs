using Eltador.Cad.Materials;

namespace Eltador.ViewModels.Materials.AIMaterialGenerator;

/// <summary>A material the generator made and the user chose to import.</summary>
public class AIMaterialGeneratorEventArgs(Material material) : EventArgs
{
    public Material Material { get; } = material;
}
