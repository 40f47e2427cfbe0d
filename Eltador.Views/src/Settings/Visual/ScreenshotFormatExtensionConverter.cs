/*
 * Formats a screenshot file extension as its format title followed by a wildcard pattern. For
 * example, "png" with title "PNG Image" gives "PNG Image (*.png)".
 */
using Avalonia.Data.Converters;
using Eltador.ViewModels.Renderer;
using System;
using System.Globalization;
using System.Linq;

namespace Eltador.Views.Settings.Visual
{
	public class ScreenshotFormatExtensionConverter : IValueConverter
	{
		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is string extension && !String.IsNullOrWhiteSpace(extension))
			{
				// Single throws unless exactly one known format has this extension. Matching is
				// case-sensitive.
				return FileFormat.ScreenshotFormats.Single(f => f.Extension == extension).Title + $" (*.{extension})";
			}
			else
			{
				return String.Empty;
			}
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		public static ScreenshotFormatExtensionConverter Instance { get; } = new ScreenshotFormatExtensionConverter();
	}
}
