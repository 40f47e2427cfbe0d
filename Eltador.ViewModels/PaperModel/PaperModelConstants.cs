/*
 * Maps a paper-model filter category to the name the filter shows. The four named categories take
 * their text from VisualSettings. Any other value, such as None or a mix of flags, falls back to
 * the enum's own ToString.
 */
using Eltador.Localization;

namespace Eltador.ViewModels.PaperModel;

public static class PaperModelConstants
{
    /// <summary>The category's name as the filter shows it.</summary>
    public static string GetCategoryName(PaperModelFilterCategories category) => category switch
    {
        PaperModelFilterCategories.Vegetation => VisualSettings.Rendering_PaperModel_Vegetation_Name,
        PaperModelFilterCategories.People => VisualSettings.Rendering_PaperModel_People_Name,
        PaperModelFilterCategories.Vehicles => VisualSettings.Rendering_PaperModel_Vehicles_Name,
        PaperModelFilterCategories.Furniture => VisualSettings.Rendering_PaperModel_Furniture_Name,
        _ => category.ToString(),
    };
}
