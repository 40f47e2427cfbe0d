using Eltador.Cad.Bim;

namespace Eltador.ViewModels.Bim;

/// <summary>A building element in the BIM element tree.</summary>
public class BimElementItemViewModel(IBimElement element) : HierarchicalBimItemViewModel(element.Name)
{
    public IBimElement Element { get; } = element;
}
