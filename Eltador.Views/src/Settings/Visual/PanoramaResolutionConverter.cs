/*
 * Maps a PanoramaResolution to a localized name taken from the Panorama resources, which the alias
 * before the class pins to the localization type.
 */
using Avalonia.Data.Converters;
using Eltador.BasicTypes;
using Eltador.Localization;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.Visual
{
	using Panorama = Eltador.Localization.Panorama;

	public class PanoramaResolutionConverter : IValueConverter
	{
		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is PanoramaResolution resolution)
			{
				switch (resolution)
				{
					case PanoramaResolution.Low: return  Panorama.Resolution_Low_Name;
					case PanoramaResolution.Normal: return Panorama.Resolution_Normal_Name;
					case PanoramaResolution.High: return Panorama.Resolution_High_Name;
				}
			}

			// Other input or unnamed enum values yield an empty string.
			return string.Empty;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// One-way only: converting back throws.
			throw new NotSupportedException();
		}

		public static PanoramaResolutionConverter Instance { get; } = new PanoramaResolutionConverter();
	}
}
