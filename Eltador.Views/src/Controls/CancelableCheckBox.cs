using System;
using System.ComponentModel;
using Avalonia.Controls;

namespace Eltador.Views.Controls;

/// <summary>A check box that asks <see cref="Toggling"/> before it toggles; a handler can cancel the toggle.</summary>
public class CancelableCheckBox : CheckBox
{
    public event EventHandler<CancelEventArgs>? Toggling;

    protected override Type StyleKeyOverride => typeof(CheckBox);

    protected override void Toggle()
    {
        var e = new CancelEventArgs();
        Toggling?.Invoke(this, e);
        if (!e.Cancel)
        {
            base.Toggle();
        }
    }
}
