/*
 * Stores the given name and item list unchanged; the caller decides the grouping and order.
 */
namespace Eltador.ViewModels.Revit;

/// <summary>The families of one category.</summary>
public class LinkFamilyToAssetGroupViewModel(string name, IReadOnlyList<LinkFamilyToAssetItemViewModel> items)
{
    public string Name { get; } = name;

    public IReadOnlyList<LinkFamilyToAssetItemViewModel> Items { get; } = items;
}
