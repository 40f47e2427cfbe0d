namespace Eltador.ViewModels.Bim;

/// <summary>A category of the BIM element tree with the elements of that category.</summary>
public class BimElementGroupViewModel(string name, IReadOnlyList<BimElementItemViewModel> children) : HierarchicalBimItemViewModel(name)
{
    public IReadOnlyList<BimElementItemViewModel> Children { get; } = children;
}
