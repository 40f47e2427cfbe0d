/*
 * Gives the localized camera projection name for a ProjectionModes value, for display in one-way
 * bindings.
 */
using Avalonia.Data.Converters;
using Eltador.BasicTypes;
using Eltador.Localization;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.Visual
{
	public class ProjectionModesConverter : IValueConverter
	{
		public ProjectionModesConverter()
		{

		}

		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is ProjectionModes mode)
			{
				switch (mode)
				{
					case ProjectionModes.Perspective:
					{
						return VisualSettings.Rendering_Camera_Projection_Perspective_Name;
					}
					case ProjectionModes.TwoPoint:
					{
						return VisualSettings.Rendering_Camera_Projection_TwoPoint_Name;
					}
					case ProjectionModes.Orthographic:
					{
						return VisualSettings.Rendering_Camera_Projection_Orthographic_Name;
					}
				}
			}
			// Null, other types and values beyond Perspective, TwoPoint and Orthographic all
			// produce an empty string.
			return string.Empty;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Throws, so a two-way binding through this converter fails when the target pushes a
			// value back.
			throw new NotImplementedException();
		}

		public static ProjectionModesConverter Instance { get; } = new ProjectionModesConverter();
	}
}
