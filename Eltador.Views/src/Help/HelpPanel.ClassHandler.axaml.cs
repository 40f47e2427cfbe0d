/*
 * Turns each BulletedList's text into list items: the constructor hooks a class-wide text-change
 * handler that requeries commands, then splits the new text at line breaks into items.
 */
namespace Eltador.Views.Help;

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.Interfaces;
using Eltador.Common.Modern;
using ViewModels;

public partial class HelpPanel : UserControl
{
    /// <summary>
    /// A working directory starting with "/" selects '\n' only; otherwise '\r' and '\n' both split.
    /// </summary>
    private static readonly char[] NewLineChars = Environment.CurrentDirectory.StartsWith("/", StringComparison.Ordinal) ? new[] { '\n' } : new[] { '\r', '\n' };

    private static bool classHandlerAdded;

    /// <summary>
    /// Initializes a new instance of the <see cref="HelpPanel" /> class.
    /// </summary>
    public HelpPanel()
    {
        InitializeComponent();
        if (classHandlerAdded)
        {
            return;
        }

        classHandlerAdded = true;
        BulletedList.TextProperty.Changed.AddClassHandler<BulletedList>((s, e) =>
        {
            // Ensure any affected commands have their CanExecute reevaluated.
            RoutedCommand.InvalidateRequerySuggested(null);
            // Null text becomes empty, which yields no items.
            var text = (string?)e.NewValue ?? string.Empty;
            // With both separators, "a\r\n\r\nb" gives ["a","b"], because empty pieces are
            // dropped.
            var values = text.Split(NewLineChars, StringSplitOptions.RemoveEmptyEntries);
            s.ItemsSource = values;
        });
    }
}
