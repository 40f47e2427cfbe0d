using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.VisualTree;

namespace Eltador.Views.Settings;

// The members of ColorPicker its code-behind uses and does not declare.
public partial class ColorPicker
{
    private IDisposable _currentBinding;
    private Flyout _colorFlyout;

    /// <summary>
    /// When set, the picked colour is written to the setting once, when the picker's flyout closes
    /// (through <see cref="DelayedValue"/>); otherwise every change is written after <see cref="BindingDelay"/>.
    /// </summary>
    public bool ChangeValueOnClose { get; set; }

    /// <summary>Milliseconds the picker waits before it writes a change back to ActiveValue.</summary>
    public int BindingDelay { get; set; } = 200;

    /// <summary>
    /// The type of the setting behind ActiveValue (Color, SKColor, vec3 or vec4); null takes the
    /// binding's own target type.
    /// </summary>
    public Type TargetType { get; set; }

    private void SetupColorPicker()
    {
        if (ChangeValueOnClose)
        {
            // The picker's drop-down button carries the flyout once its template is applied.
            _colorFlyout = Picker.GetVisualDescendants().OfType<DropDownButton>()
                .Select(button => button.Flyout).OfType<Flyout>().FirstOrDefault();
            if (_colorFlyout != null)
            {
                BindActiveValue(this, DelayedValueProperty);
                Picker.Color = DelayedValue;
                _colorFlyout.Closed += Flyout_Closed;
                return;
            }
        }

        BindActiveValue(Picker, ColorView.ColorProperty);
    }
}
