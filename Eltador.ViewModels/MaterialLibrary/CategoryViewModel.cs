namespace Eltador.ViewModels.MaterialLibrary;

/// <summary>A category of the library's tree.</summary>
public class CategoryViewModel(MaterialCategory category)
{
    public Guid Id { get; } = category.Id;

    public string Name { get; } = category.Name;
}
