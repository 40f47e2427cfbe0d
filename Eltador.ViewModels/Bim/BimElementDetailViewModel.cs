using Eltador.Cad.Bim;

namespace Eltador.ViewModels.Bim;

/// <summary>The detail page of one building element: its properties by group, and the way back to the tree.</summary>
public class BimElementDetailViewModel
{
    private readonly Action _exit;

    public BimElementDetailViewModel(IBimElement element, Action exit)
    {
        _exit = exit;
        ElementName = element.Name;
        BimGroups = element.Properties
            .GroupBy(p => p.Group)
            .Select(g => new BimGroup(g.Key, g.Select(p => new BimProperty(p.Name, p.Value, p.Unit)).ToArray()))
            .ToArray();
    }

    public string ElementName { get; }

    public IReadOnlyList<BimGroup> BimGroups { get; }

    public void ExitElementDetail() => _exit();
}
