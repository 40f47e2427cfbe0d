/*
 * Converts an issue to true when its default viewport has neither a position nor a camera
 * position, for showing a no-position icon.
 */
using Avalonia.Data.Converters;
using Eltador.ViewModels.Collaboration;
using System;
using System.Globalization;

namespace Eltador.Views.Collaboration
{
	public class NoPositionIconVisibleConverter : IValueConverter
	{
		public static NoPositionIconVisibleConverter Instance { get; } = new NoPositionIconVisibleConverter();

		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Any value that is not an issue converts to false.
			return value is ICollaborationIssue issue 
				&& !issue.DefaultViewport.Position.HasValue 
				&& !issue.DefaultViewport.CameraPosition.HasValue;
		}

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
