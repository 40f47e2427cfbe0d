/*
 * Builds the help panel from its XAML markup, and turns a bulleted list's text into one list item
 * per line whenever that text changes.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.Common.Extensions;
using Eltador.Localization;
using Eltador.MacInterop;
using Eltador.Settings;

namespace Eltador.Views.Help
{
    public partial class HelpPanel : UserControl
    {
        public HelpPanel()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private static void OnBulletedListTextChanged(BulletedList list, AvaloniaPropertyChangedEventArgs e)
        {
            RoutedCommand.InvalidateRequerySuggested(null);
            // A null value becomes an empty array, so the list shows nothing, and empty pieces
            // between adjacent separators are dropped.
            string[] lines = ((string)(e.NewValue ?? string.Empty)).Split(NewLineChars, StringSplitOptions.RemoveEmptyEntries);
            list.ItemsSource = lines;
        }
    }
}
