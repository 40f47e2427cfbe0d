using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.ViewModels.Materials.ExchangeableExport;
using Eltador.ViewModels.Materials.Listing;

namespace Eltador.ViewModels.Materials.ExchangeableImport;

/// <summary>The end of a package import: whether it went in, and the material it went into.</summary>
public record MaterialImportOutcome(bool Succeeded, MaterialEntryId? MaterialEntryId);

/// <summary>Brings materials into the document: from a package file, or as given.</summary>
public interface IMaterialImporter
{
    /// <summary>Imports the package under the name; a material of that name takes the package's settings.</summary>
    Task<MaterialImportOutcome> ImportPackageAsync(string packagePath, string materialName, Func<string, bool> confirmTextureOverwrite);

    Task<ICadMaterial> ImportMaterialAsync(Material material, string materialName);
}

public class MaterialImporter(ICadMaterials materials, ICadDocument document, IExchangeableMaterialExporter exporter, ActiveLicenseGuard licenseGuard) : IMaterialImporter
{
    public async Task<MaterialImportOutcome> ImportPackageAsync(string packagePath, string materialName, Func<string, bool> confirmTextureOverwrite)
    {
        licenseGuard.EnsureActive();
        var material = await MaterialPackage.ReadAsync(packagePath, exporter.ImportedTexturesPath, path => Task.FromResult(confirmTextureOverwrite(path)));
        var imported = await ImportMaterialAsync(material, materialName);
        return new MaterialImportOutcome(true, new MaterialEntryId(imported));
    }

    public async Task<ICadMaterial> ImportMaterialAsync(Material material, string materialName)
    {
        material.Name = materialName;
        var (imported, _) = await materials.ImportMaterialAsync(document, materialName, material);
        return imported;
    }
}
