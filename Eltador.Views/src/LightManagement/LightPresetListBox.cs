using System;

using Avalonia;

using Avalonia.Controls;
using Avalonia.Input;

namespace Eltador.Views.LightManagement;

/// <summary>
/// Custom list box that overrides key handling so we can ignore keyboard presses
/// while a preset item is being renamed inline.
/// </summary>
public sealed class LightPresetListBox : ListBox
{
    /// <summary>
    /// Reuses the stock ListBox styles; without this the subclass would get no template.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(ListBox);

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Keys pressed inside an item being renamed are not passed to the list, so typing or arrow
        // keys don't change the selection or navigate away mid-edit.
        if (e.Source is StyledElement styledElement
            && styledElement.DataContext is ViewModels.LightManagement.LightPresetViewModel preset
            && preset.IsEditing)
            return;

        base.OnKeyDown(e);
    }

    protected override void ContainerForItemPreparedOverride(Control container, object? item, int index)
    {
        // Containers can be created after the selection was set, so each one is re-marked when its
        // item is the selected preset, matched by reference.
        if (container is ListBoxItem lbi && lbi.Content == (DataContext as ViewModels.LightManagement.LightManagementViewModel)?.SelectedPreset)
            lbi.IsSelected = true;

        base.ContainerForItemPreparedOverride(container, item, index);
    }
}
