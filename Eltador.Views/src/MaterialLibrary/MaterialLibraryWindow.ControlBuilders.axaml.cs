/*
 * Builds parts of the material library window in code: a download progress bar with a cancel icon
 * laid over it, and labels for the import and replace buttons made of a 24px icon followed by
 * text. Each builder takes an IServiceProvider to resolve icon resources. The download builder is
 * an instance method because it attaches the window's ProgressbarCloseButton_OnClick handler,
 * while both label builders are static and share BuildIconLabel.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

using Eltador.AvaloniaTheme;

namespace Eltador.Views.MaterialLibrary
{
    public partial class MaterialLibraryWindow : EltadorWindow
    {
        /// <summary>
        /// Progress bar for a running material download, with a small close button that cancels it.
        /// </summary>
        private Grid BuildDownloadProgress(IServiceProvider serviceProvider)
        {
            // The grid has no rows or columns, so both children share one cell. The close button
            // is added after the bar and so draws over it, pinned right with a 10px margin.
            var grid = new Grid();
            grid.Children.Add(new ProgressBar());

            var closeButton = new ClickableIcon
            {
                Height = 16,
                Width = 16,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Cursor = new Cursor(StandardCursorType.Hand)
            };
            grid.Children.Add(closeButton);
            closeButton.Classes.Add("IconButton");
            closeButton.Content = new EltadorIconExtension("SmallCloseButton").ProvideValue(serviceProvider);
            closeButton.Click += ProgressbarCloseButton_OnClick;
            ClickTracking.SetId(closeButton, "CancelMaterialDownload");

            return grid;
        }

        private static TextBlock BuildImportButtonContent(IServiceProvider serviceProvider) =>
            BuildIconLabel(serviceProvider, "Import", Localization.MaterialLibrary.ImportButton_Text);

        private static TextBlock BuildReplaceButtonContent(IServiceProvider serviceProvider) =>
            BuildIconLabel(serviceProvider, "Replace", Localization.Miscellaneous.Generic_Replace_Button);

        /// <summary>
        /// A button label made of a 24px icon followed by its text.
        /// </summary>
        private static TextBlock BuildIconLabel(IServiceProvider serviceProvider, string iconThemeKey, string text)
        {
            // The explicit cast throws if the key resolves to something other than a ControlTheme;
            // a null result is allowed.
            var icon = new EltadorIcon
            {
                Theme = (ControlTheme?)new StaticResourceExtension(iconThemeKey).ProvideValue(serviceProvider),
                Width = 24,
                Height = 24
            };

            var textBlock = new TextBlock { Height = 24 };
            // The InlineUIContainer lets the icon flow inside the text line. A space separates it
            // from the Run, which is top-aligned to sit level with the 24px icon.
            textBlock.Inlines!.Add(new InlineUIContainer { Child = icon });
            textBlock.Inlines.Add(" ");
            textBlock.Inlines.Add(new Run { BaselineAlignment = BaselineAlignment.Top, Text = text });

            return textBlock;
        }
    }
}
