/*
 * Maps an ArtisticOutlines value to its localized display name for one-way bindings.
 */
using Avalonia.Data.Converters;
using Eltador.BasicTypes;
using Eltador.Localization;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.Visual
{
	public class ArtisticOutlinesConverter : IValueConverter
	{
		public ArtisticOutlinesConverter()
		{

		}

		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Anything other than an ArtisticOutlines, including null, skips the switch.
			if (value is ArtisticOutlines mode)
			{
				switch (mode)
				{
					case ArtisticOutlines.None:
					{
						return VisualSettings.Artistic_Outlines_None_Name;
					}
					case ArtisticOutlines.Thin:
					{
						return VisualSettings.Artistic_Outlines_Thin_Name;
					}
					case ArtisticOutlines.Normal:
					{
						return VisualSettings.Artistic_Outlines_Normal_Name;
					}
					case ArtisticOutlines.Thick:
					{
						return VisualSettings.Artistic_Outlines_Thick_Name;
					}
				}
			}
			// Non-matching input and enum values outside the four named cases fall through to an
			// empty string rather than throwing.
			return string.Empty;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Converting back is not provided, so only one-way bindings can use this.
			throw new NotImplementedException();
		}

		public static ArtisticOutlinesConverter Instance { get; } = new ArtisticOutlinesConverter();
	}
}
