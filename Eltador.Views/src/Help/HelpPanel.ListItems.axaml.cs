/*
 * Turns a multi-line string property value into the rows shown by a bulleted list, one item per
 * non-empty line.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Help;

public partial class HelpPanel : UserControl
{
    private static readonly char[] NewLineChars = Environment.NewLine.ToCharArray();

    private static void UpdateBulletedListItems(BulletedList list, AvaloniaPropertyChangedEventArgs e)
    {
        RoutedCommand.InvalidateRequerySuggested((TopLevel)null);
        // A null value yields an empty list, and blank lines are dropped, since each newline
        // character separates lines.
        string[] lines = ((string)(e.NewValue ?? "")).Split(NewLineChars, StringSplitOptions.RemoveEmptyEntries);
        list.ItemsSource = lines;
    }
}
