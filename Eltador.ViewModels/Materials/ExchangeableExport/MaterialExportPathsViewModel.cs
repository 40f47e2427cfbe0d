namespace Eltador.ViewModels.Materials.ExchangeableExport;

/// <summary>The data type of the texture folder dialog; the dialog reads and writes the folder setting itself.</summary>
public class MaterialExportPathsViewModel
{
}
