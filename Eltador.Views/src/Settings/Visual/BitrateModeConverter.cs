/*
 * Turns a BitrateMode into its localized capture bitrate label. Values it does not name, or
 * non-BitrateMode input, give an empty string.
 */
using Avalonia.Data.Converters;
using Eltador.BasicTypes;
using Eltador.Localization;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.Visual
{
	public class BitrateModeConverter : IValueConverter
	{
		public BitrateModeConverter()
		{

		}

		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is BitrateMode mode)
			{
				switch (mode)
				{
					case BitrateMode.Email: return VisualSettings.Capture_Bitrate_Email_Name;
					case BitrateMode.Web: return VisualSettings.Capture_Bitrate_Web_Name;
					case BitrateMode.BluRay: return VisualSettings.Capture_Bitrate_BluRay_Name;
					case BitrateMode.Maximum: return VisualSettings.Capture_Bitrate_Maximum_Name;
					case BitrateMode.Lossless: return VisualSettings.Capture_Bitrate_Lossless_Name;
				}
			}
			return string.Empty;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Throws, so bindings using this must be one-way.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Shared stateless instance, so one converter can serve any number of bindings that
		/// reference it.
		/// </summary>
		public static BitrateModeConverter Instance { get; } = new BitrateModeConverter();
	}
}
