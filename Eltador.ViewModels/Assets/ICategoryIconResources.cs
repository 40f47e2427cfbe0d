namespace Eltador.ViewModels.Assets;

/// <summary>Registers a category's icon (path geometry data) at run time.</summary>
public interface ICategoryIconResources
{
    void AddIcon(Guid categoryId, string categoryEnglishName, string path);
}
