/*
 * Converts a viewport to whether its owner is new, meaning the owner's Id is 0.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Eltador.ViewModels.Collaboration;
using System;
using System.Globalization;

namespace Eltador.Views.Collaboration
{
    public class ViewportOwnerIsNewConverter : IValueConverter
    {
        public static ViewportOwnerIsNewConverter Instance { get; } = new ViewportOwnerIsNewConverter();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // A non-viewport value gives UnsetValue, so the binding treats it as having no value
            // rather than false.
            return value is IViewport viewport
                ? viewport.Owner.Id == 0
                : AvaloniaProperty.UnsetValue;
        }
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
