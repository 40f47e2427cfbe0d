using Eltador.Cad.Materials;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Cosmos;
using Eltador.ViewModels.Materials.ExchangeableExport;

namespace Eltador.ViewModels.Materials.AIMaterialGenerator;

/// <summary>
/// The material generator's page: watches its availability like every catalogue browser, and turns
/// the page's import message (the address of the generated material package) into an import request,
/// or a failure when the package cannot be fetched or read.
/// </summary>
public class AIMaterialGeneratorViewModel : CosmosBrowserViewModel
{
    private readonly IExchangeableMaterialExporter _exporter;

    public AIMaterialGeneratorViewModel(IExchangeableMaterialExporter exporter)
    {
        _exporter = exporter;
        ClientType = CosmosClientType.AIMaterialGenerator;
    }

    public event EventHandler<AIMaterialGeneratorEventArgs>? MaterialImportRequested;

    public event EventHandler? MaterialImportFailed;

    /// <summary>Handles a message of the page: "import:" followed by the package's address.</summary>
    public async Task HandlePageMessageAsync(string message, Func<string, Task<bool>> confirmTextureOverwrite)
    {
        const string ImportPrefix = "import:";
        if (!message.StartsWith(ImportPrefix, StringComparison.Ordinal))
        {
            return;
        }
        Material material;
        var packagePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".matpkg");
        try
        {
            using (var client = new HttpClient())
            {
                await File.WriteAllBytesAsync(packagePath, await client.GetByteArrayAsync(new Uri(CatalogueAddress, message[ImportPrefix.Length..])));
            }
            material = await MaterialPackage.ReadAsync(packagePath, _exporter.ImportedTexturesPath, confirmTextureOverwrite);
        }
        catch (Exception)
        {
            MaterialImportFailed?.Invoke(this, EventArgs.Empty);
            return;
        }
        finally
        {
            File.Delete(packagePath);
        }
        MaterialImportRequested?.Invoke(this, new AIMaterialGeneratorEventArgs(material));
    }
}
