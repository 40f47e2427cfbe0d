/*
 * Builds, in code, the visual for one selection entry: a rounded, themed border holding a
 * four-column grid with a preview image, the variant name, a count in parentheses and a remove
 * icon. Each binding resolves against the item's data context, and every markup extension is
 * resolved through the service provider passed to Build.
 */
#nullable enable

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Settings.Visual;

public partial class PaperModelSettings : UserControl
{
	private class SelectionItemTemplate
	{
		public static object Build(IServiceProvider serviceProvider)
		{
			var border = new Border();

			object backgroundKey = new BrushKeyExtension(BrushKeys.PanelBackground).ProvideValue(serviceProvider);
			// Bound as a dynamic resource, so the background follows later theme changes instead
			// of keeping the brush found at build time.
			border.Bind(Border.BackgroundProperty, new DynamicResourceExtension(backgroundKey).ProvideValue(serviceProvider));
			object borderBrushKey = new BrushKeyExtension(BrushKeys.BorderDefault).ProvideValue(serviceProvider);
			border.Bind(Border.BorderBrushProperty, new DynamicResourceExtension(borderBrushKey).ProvideValue(serviceProvider));
			border.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
			border.CornerRadius = new CornerRadius(4.0, 4.0, 4.0, 4.0);
			border.Margin = new Thickness(4.0, 4.0, 4.0, 4.0);
			border.MaxWidth = 180.0;

			var grid = new Grid();
			border.Child = grid;
			var columnDefinitions = new ColumnDefinitions { Capacity = 4 };
			columnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
			// Only the name column is star-sized, so it takes whatever width is left under the 180
			// cap while image, count and icon keep their natural sizes.
			columnDefinitions.Add(new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)));
			columnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
			columnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
			grid.ColumnDefinitions = columnDefinitions;
			grid.Margin = new Thickness(4.0, 4.0, 4.0, 4.0);

			var previewImage = new Image();
			grid.Children.Add(previewImage);
			previewImage.Width = 16.0;
			previewImage.Height = 16.0;
			previewImage.Stretch = Stretch.Uniform;
			// The raw PreviewImage value goes through the shared ImageConverter instance before it
			// becomes the image source.
			var previewBinding = new Binding("PreviewImage")
			{
				Converter = (IValueConverter)MarkupSingletonValueConverter<ImageConverter>.Instance.ProvideValue(serviceProvider)
			};
			previewImage.Bind(Image.SourceProperty, previewBinding);

			var variantNameText = new TextBlock();
			grid.Children.Add(variantNameText);
			Grid.SetColumn(variantNameText, 1);
			variantNameText.Margin = new Thickness(4.0, 0.0, 4.0, 0.0);
			variantNameText.VerticalAlignment = VerticalAlignment.Center;
			variantNameText.Bind(TextBlock.TextProperty, new Binding("VariantName"));
			// Trimming lets a long name shrink within its star column rather than pushing the
			// count and remove icon out of view.
			variantNameText.TextTrimming = TextTrimming.CharacterEllipsis;

			var countText = new TextBlock();
			grid.Children.Add(countText);
			Grid.SetColumn(countText, 2);
			countText.VerticalAlignment = VerticalAlignment.Center;
			// A list holding 3 ids renders as (3).
			countText.Bind(TextBlock.TextProperty, new Binding("PersistentIds.Count") { StringFormat = "({0})" });

			var removeIcon = new ClickableIcon();
			grid.Children.Add(removeIcon);
			Grid.SetColumn(removeIcon, 3);
			removeIcon.Width = 16.0;
			removeIcon.Height = 16.0;
			removeIcon.Margin = new Thickness(4.0, 0.0, 0.0, 0.0);
			removeIcon.Padding = new Thickness(0.0, 0.0, 0.0, 0.0);
			removeIcon.Content = new EltadorIconExtension("SmallCloseButton").ProvideValue(serviceProvider);
			// The icon is wired to the enclosing control's RemoveSelectionCommand; no command
			// parameter is set here.
			RoutedCommand.SetCommand(removeIcon, RemoveSelectionCommand);

			return border;
		}
	}
}
