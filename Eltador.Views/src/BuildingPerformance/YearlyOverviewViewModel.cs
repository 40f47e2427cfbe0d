using System.Globalization;
using Avalonia.Data.Converters;

namespace Eltador.Views.BuildingPerformance;

/// <summary>The formatting of the comfort report's yearly overview.</summary>
public static class YearlyOverviewViewModel
{
    /// <summary>A share as a whole percent: a fraction (0.42) or a whole percent (42) gives "42%"; null gives "-".</summary>
    public static IValueConverter FormatPercentConverter { get; } = new FuncValueConverter<object?, string>(FormatPercent);

    public static string FormatPercent(object? value) => value switch
    {
        null => "-",
        int percent => string.Format(CultureInfo.CurrentCulture, "{0}%", percent),
        IConvertible share => System.Convert.ToDouble(share, CultureInfo.InvariantCulture).ToString("P0", CultureInfo.CurrentCulture),
        _ => value.ToString() ?? "-",
    };
}
