/*
 * Maps the six named RenderQuality values, Draft through Ultra plus GPU and CPU, to their
 * localized labels. Anything else becomes an empty string.
 */
using Avalonia.Data.Converters;
using Eltador.BasicTypes;
using Eltador.Localization;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.Visual
{
	public class RenderQualityConverter : IValueConverter
	{
		public RenderQualityConverter()
		{

		}

		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is RenderQuality quality)
			{
				// Each case returns at once, so order does not matter. An added enum member needs
				// a new case here or it shows as blank.
				switch (quality)
				{
					case RenderQuality.Draft:
						{
							return VisualSettings.Rendering_Quality_Draft_Name;
						}
					case RenderQuality.Medium:
						{
							return VisualSettings.Rendering_Quality_Medium_Name;
						}
					case RenderQuality.High:
						{
							return VisualSettings.Rendering_Quality_High_Name;
						}
					case RenderQuality.Ultra:
						{
							return VisualSettings.Rendering_Quality_Ultra_Name;
						}
					case RenderQuality.GPU:
						{
							return VisualSettings.Rendering_Quality_GPU_Name;
						}
					case RenderQuality.CPU:
						{
							return VisualSettings.Rendering_Quality_CPU_Name;
						}
				}
			}
			return string.Empty;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Converting back is not implemented and throws.
			throw new NotImplementedException();
		}

		public static RenderQualityConverter Instance { get; } = new RenderQualityConverter();
	}
}
