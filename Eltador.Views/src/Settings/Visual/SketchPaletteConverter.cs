/*
 * Maps a SketchPalettes value to the localized sketch palette name for display, with an empty
 * string for anything it does not recognize.
 */
using Avalonia.Data.Converters;
using Eltador.BasicTypes;
using Eltador.Localization;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.Visual
{
	public class SketchPaletteConverter : IValueConverter
	{
		public SketchPaletteConverter()
		{

		}

		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is SketchPalettes palette)
			{
				switch (palette)
				{
					case SketchPalettes.BlackAndWhite: 
						{ 
							return VisualSettings.Rendering_Sketch_BlackAndWhite_Name; 
						}
					case SketchPalettes.Grayscale: 
						{ 
							return VisualSettings.Rendering_Sketch_Grayscale_Name; 
						}
					case SketchPalettes.Color: 
						{ 
							return VisualSettings.Rendering_Sketch_Color_Name; 
						}
				}
			}
			return string.Empty;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Throws when called, so bindings must stay one-way.
			throw new NotImplementedException();
		}

		/// <summary>
		/// Static instance lets markup reference one shared converter instead of creating its own.
		/// </summary>
		public static SketchPaletteConverter Instance { get; } = new SketchPaletteConverter();
	}
}
