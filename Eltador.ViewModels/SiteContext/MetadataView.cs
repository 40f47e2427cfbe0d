/*
 * Wraps one site-context item with the tree's per-node view state. The hidden, selected and
 * highlighted flags raise change notifications through SetProperty. A parent link, fixed at
 * construction, lets a node ask whether anything above it is hidden.
 */
using Eltador.SiteContext;

namespace Eltador.ViewModels.SiteContext;

/// <summary>The tree's view of one imported element.</summary>
public class MetadataView<T>(T item, IMetadataView? parent = null) : ObservableObject, IMetadataView
    where T : SiteContextItem
{
    private bool _isHidden;
    private bool _isSelected;
    private bool _isHighlighted;

    public T Item { get; } = item;

    object IMetadataView.Item => Item;

    public string DisplayName => Item.DisplayName;

    public IMetadataView? Parent { get; } = parent;

    public bool IsHidden
    {
        get => _isHidden;
        set => SetProperty(ref _isHidden, value);
    }

    public bool IsAnyAncestorHidden
    {
        get
        {
            // Walks through every ancestor, not just the direct parent: for root → A (hidden) → B
            // → this node, it returns true when it reaches A. The result is computed on each read,
            // and no notification is raised when an ancestor's IsHidden changes.
            for (var parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent.IsHidden)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public bool IsHighlighted
    {
        get => _isHighlighted;
        set => SetProperty(ref _isHighlighted, value);
    }

    public override string ToString() => DisplayName;
}
