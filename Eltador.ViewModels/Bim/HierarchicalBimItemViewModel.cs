namespace Eltador.ViewModels.Bim;

/// <summary>An entry of the BIM element tree: a category group or an element.</summary>
public abstract class HierarchicalBimItemViewModel(string name) : ObservableObject
{
    private bool _isSelected;
    private bool _isExpanded;
    private bool _isHovered;

    public string Name { get; } = name;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value);
    }

    public bool IsHovered
    {
        get => _isHovered;
        set => SetProperty(ref _isHovered, value);
    }
}
