namespace Eltador.ViewModels.PaperModel;

/// <summary>The asset categories the paper model can keep in colour.</summary>
[Flags]
public enum PaperModelFilterCategories
{
    None = 0,
    Vegetation = 1,
    People = 2,
    Vehicles = 4,
    Furniture = 8,
}
