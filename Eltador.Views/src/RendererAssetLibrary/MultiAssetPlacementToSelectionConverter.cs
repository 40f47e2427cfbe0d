/*
 * A binding converter that shows the All selection method as Radial and passes every other value
 * through, turning null into UnsetValue.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Eltador.RendererApi;

namespace Eltador.Views.RendererAssetLibrary;

public class MultiAssetPlacementToSelectionConverter : IValueConverter
{
    public static MultiAssetPlacementToSelectionConverter Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is MultiAssetPlacementAreaSelectionMethod.All ? MultiAssetPlacementAreaSelectionMethod.Radial : value ?? AvaloniaProperty.UnsetValue;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Values are returned unchanged, so a value chosen in the UI is written back as is and All
        // is never produced here.
        return value;
    }
}
