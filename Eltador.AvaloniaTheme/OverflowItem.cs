using Avalonia.Controls;

namespace Eltador.AvaloniaTheme;

/// <summary>The tag a <see cref="TagList"/> shows in place of the items past its limit: "+N".</summary>
public partial class OverflowItem : ContentControl
{
    public OverflowItem()
    {
    }

    public OverflowItem(int count)
    {
        Content = "+" + count;
    }
}
