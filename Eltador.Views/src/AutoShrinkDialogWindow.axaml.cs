/*
 * Shrinks a dialog when it opens so that it fits on its current screen.
 */
using System;
using Avalonia.Controls;
using Eltador.AvaloniaTheme;

namespace Eltador.Views;

public abstract class AutoShrinkDialogWindow : DialogWindow
{
    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        if (Screens.ScreenFromWindow(this) is { } screen)
        {
            // WorkingArea is in physical pixels, so the 64-pixel margin is taken off first and
            // dividing by Scaling converts the result to the logical units that Height uses.
            var workingArea = (screen.WorkingArea.Height - 64) / screen.Scaling;
            Height = Math.Min(Height, workingArea);
        }
    }
}
