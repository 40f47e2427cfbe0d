using System.Globalization;
using Avalonia.Data.Converters;

namespace Eltador.Views.BuildingPerformance;

/// <summary>
/// Whether a value is the one a static parameter names (an enum value or its name), so the report's
/// tooltips can show a part or set a class for one value of an enum.
/// </summary>
public sealed class DashboardStaticResourceConverter : IValueConverter
{
    public static DashboardStaticResourceConverter Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is not null && parameter is not null
        && (Equals(value, parameter) || string.Equals(value.ToString(), parameter.ToString(), StringComparison.Ordinal));

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
