using Eltador.Cad.Materials;
using Eltador.EltadorSettings;

namespace Eltador.ViewModels.Materials.ExchangeableExport;

/// <summary>Writes a material of the CAD into a material package and names the folder imported textures go to.</summary>
public interface IExchangeableMaterialExporter
{
    /// <summary>The chosen texture folder, or the suggested one while none is chosen.</summary>
    string ImportedTexturesPath { get; }

    Task ExportAsync(ICadMaterial material, string packagePath);
}

public class ExchangeableMaterialExporter(ISettingsDataProvider settingsDataProvider) : IExchangeableMaterialExporter
{
    public string ImportedTexturesPath =>
        settingsDataProvider.CurrentSettingsData.GetValue<Setting.ImportedTexturesPath, string>() is { Length: > 0 } path
            ? path
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify), "Eltador", "Textures");

    public async Task ExportAsync(ICadMaterial material, string packagePath)
    {
        var data = await material.ReadAsync(TextureSourceOption.FileContent);
        data.Name = material.Name;
        await MaterialPackage.WriteAsync(data, packagePath);
    }
}
