/*
 * Base control for collaboration views that moves keyboard focus to a chosen element once the UI
 * is ready, and lets Shift+Enter put a line break into a text box.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using System;

namespace Eltador.Views.Collaboration;

public class CollaborationUserControl : UserControl
{
    protected void SetFocusElement(InputElement uiElement)
    {
        var window = AvaloniaTheme.EltadorWindow.GetWindow(this);
        var callback = () =>
        {
            // Focus is applied only while the window is visible.
            if (window.IsVisible)
            {
                uiElement.Focus();
                window.Activate();
            }
        };

        // The focus step is queued rather than run now, and it is queued again each time a
        // non-null DataContext arrives.
        Dispatcher.UIThread.InvokeAsync(callback, DispatcherPriority.Input);

        DataContextChanged += (_, _) =>
        {
            if (DataContext is not null)
                Dispatcher.UIThread.InvokeAsync(callback, DispatcherPriority.Input);
        };
    }

    protected void MultiLineTextInput_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        TextBox textBox = (TextBox)sender;
        if (e.Key == Key.Enter && e.KeyModifiers.HasFlag(KeyModifiers.Shift))
        {
            // The line break goes at the caret position, and the caret then moves past it.
            var caretIndex = textBox.CaretIndex;
            textBox.Text = (textBox.Text ?? string.Empty).Insert(caretIndex, Environment.NewLine);
            // For example, with text "abcd", the caret at 2 and a one-character NewLine, the text
            // becomes "ab", line break, "cd" and the caret moves to 3.
            textBox.CaretIndex = caretIndex + Environment.NewLine.Length;
            e.Handled = true;
        }
    }
}
