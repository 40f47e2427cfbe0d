/*
 * Maps a light edit strategy type to the ControlTheme resource used as its icon. It picks a
 * resource key for each type and looks that key up in the application resources. A value that is
 * not a Type gives UnsetValue, so the binding uses its fallback. An unlisted type, or a key that
 * does not resolve to a ControlTheme, throws.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Styling;
using Eltador.ViewModels.CustomObjects;
using System;
using System.Globalization;

namespace Eltador.Views.CustomObjects
{
    public sealed class LightEditStrategyTypeToIconThemeConverter : IValueConverter
    {
        public static LightEditStrategyTypeToIconThemeConverter Instance { get; } = new LightEditStrategyTypeToIconThemeConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Type type)
            {
                return AvaloniaProperty.UnsetValue;
            }

            // Types are compared exactly, so a subclass of a listed strategy matches no arm and
            // reaches the throwing default.
            var typeName = type switch
            {
                _ when type == typeof(SphericalLightStrategy) => "SphereLight",
                _ when type == typeof(SpotLightStrategy) => "SpotLight",
                _ when type == typeof(IesLightEditStrategy) => "IesLight",
                _ when type == typeof(LinearLightStrategy) => "LineLight",
                _ when type == typeof(RectangularLightStrategy) => "RectangleLight",
                _ when type == typeof(DiskLightStrategy) => "DiscLight",
                _ => throw new NotImplementedException($"Light strategy type '{type.Name}' is not supported."),
            };

            // The resource must be a ControlTheme. A resource of any other type under the key is
            // treated the same as a missing one.
            if (Application.Current.TryFindResource(typeName, out object applicationResource) && applicationResource is ControlTheme controlTheme)
            {
                return controlTheme;
            }

            throw new NotImplementedException($"Application resource with key '{typeName}' was not found.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
