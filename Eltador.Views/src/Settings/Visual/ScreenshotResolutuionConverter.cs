/*
 * Converts a ScreenshotResolution into the label shown for it, using localized capture resolution
 * names for most cases.
 */
using Avalonia.Data.Converters;
using Eltador.BasicTypes;
using Eltador.Localization;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.Visual
{
	public class ScreenshotResolutuionConverter : IValueConverter
	{
		public ScreenshotResolutuionConverter()
		{

		}

		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is ScreenshotResolution resolution)
			{
				switch (resolution)
				{
					case ScreenshotResolution.WindowSize: return VisualSettings.Capture_Resolution_Window_Name;
					// This case returns a fixed, unlocalized string instead of a resource, so it
					// reads the same in every culture.
					case ScreenshotResolution.FullWindowSize: return "1024";
					case ScreenshotResolution.HD: return VisualSettings.Capture_Resolution_HD_Name;
					case ScreenshotResolution.FullHD: return VisualSettings.Capture_Resolution_FullHD_Name;
					case ScreenshotResolution.FourKUHD: return VisualSettings.Capture_Resolution_UltraHD_Name;
					case ScreenshotResolution.Custom: return VisualSettings.Capture_Resolution_Custom_Name;
				}
			}
			// Non-enum input and unnamed enum values display as an empty string.
			return string.Empty;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// One-way only; converting back throws.
			throw new NotSupportedException();
		}

		public static ScreenshotResolutuionConverter Instance { get; } = new ScreenshotResolutuionConverter();
	}
}
