/*
 * Makes each press on an item in a multi-select lights list act as if the platform command key
 * were held. The base ListBoxItem handling then treats it as a command-key press, so presses can
 * add items without clearing the rest.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.VisualTree;
using System;

namespace Eltador.Views.LightManagement;

public sealed partial class LightsListBox : ListBox
{
    private sealed class LightListBoxItem : ListBoxItem
    {
        /* Protected Getters & Setters */
        protected override Type StyleKeyOverride => typeof(ListBoxItem);

        /* Protected Methods */
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            KeyModifiers modifiers = e.KeyModifiers;
            if (!e.Handled)
            {
                ListBox? owner = ItemsControl.ItemsControlFromItemContainer(this) as ListBox;
                if (owner?.SelectionMode == SelectionMode.Multiple)
                {
                    // The command key depends on the platform, such as Control or Command; without
                    // a configuration the press passes through unchanged.
                    PlatformHotkeyConfiguration? hotkeyConfig = Application.Current?.PlatformSettings?.HotkeyConfiguration;
                    if (hotkeyConfig is not null)
                        modifiers |= hotkeyConfig.CommandModifiers;
                }
            }

            // New event args are built because KeyModifiers cannot be changed on the existing
            // ones.
            base.OnPointerPressed(new PointerPressedEventArgs(e.Source, e.Pointer, (Visual?)this.GetVisualRoot(), e.GetPosition((Visual?)this.GetVisualRoot()), e.Timestamp, e.Properties, modifiers, e.ClickCount));
        }
    }
}
