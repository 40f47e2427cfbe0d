using System.Globalization;
using Avalonia.Data.Converters;

namespace Eltador.Views.BuildingPerformance;

/// <summary>The formatting of the room colours' legend and the comfort tooltips.</summary>
public static class VisualizatorLegendViewModel
{
    /// <summary>A floor area in m², for example "24.5 m²"; nothing without one.</summary>
    public static IValueConverter RoomAreaFormatConverter { get; } = new FuncValueConverter<double?, string?>(area =>
        area is { } value ? string.Format(CultureInfo.CurrentCulture, Localization.BuildingPerformance.ThermalComfort_RoomArea_Format, value) : null);

    /// <summary>A temperature setpoint in °C, for example "21.0 °C".</summary>
    public static IValueConverter SetpointConverter { get; } = new FuncValueConverter<double?, string?>(setpoint =>
        setpoint is { } value ? string.Format(CultureInfo.CurrentCulture, "{0:N1} °C", value) : null);
}
