using Eltador.Cad.FlatWorld;

namespace Eltador.ViewModels;

/// <summary>Writes the renderer's world graph to a <c>.world</c> file (a developer export; optional).</summary>
public interface IWorldGraphWriter
{
    Task SaveWorldAsync(IFlatWorldHandle? world, string filePath);
}
