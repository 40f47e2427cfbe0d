using Eltador.Cad.Documents;
using Eltador.Cad.Materials;

namespace Eltador.ViewModels.Materials.Listing;

/// <summary>Finds the document's materials by name, as the CAD matches names (ignoring case).</summary>
public interface IMaterialEntryProvider
{
    Task<MaterialEntry?> FindAsync(string name);
}

public class MaterialEntryProvider(ICadMaterials materials, ICadDocument document) : IMaterialEntryProvider
{
    public async Task<MaterialEntry?> FindAsync(string name) =>
        (await materials.GetAllMaterialsAsync(document)).FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)) is { } material
            ? new MaterialEntry(material)
            : null;
}
