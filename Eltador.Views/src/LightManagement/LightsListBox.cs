using System;

using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace Eltador.Views.LightManagement;

/// <summary>
/// List box that wraps its items in <see cref="LightListBoxItem"/> containers but otherwise behaves like a default list box.
/// </summary>
public sealed partial class LightsListBox : ListBox
{
    /// <summary>
    /// Reuses the stock ListBox styles; without this the subclass would get no template.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(ListBox);

    protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey)
    {
        // Every item gets a fresh LightListBoxItem regardless of item, index or recycle key.
        return new LightListBoxItem();
    }
}
