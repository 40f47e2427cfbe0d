/*
 * A markup value converter that hands every conversion to the view-model
 * RoomTypeToStringConverter. It also adds a typed helper for code.
 */
using System;
using System.Globalization;
using Eltador.AvaloniaTheme;
using Eltador.BuildingPerformance;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

public sealed class RoomTypeToStringConverter : MarkupSingletonValueConverter<RoomTypeToStringConverter>
{
    public override object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return global::Eltador.ViewModels.BuildingPerformance.RoomTypeToStringConverter.Convert(value);
    }

    /// <summary>
    /// Calls the general overload with the invariant culture and casts the result to string.
    /// </summary>
    public string Convert(RoomType? type)
    {
        return (string) Convert(type, typeof(string), null, CultureInfo.InvariantCulture)!;
    }
}
