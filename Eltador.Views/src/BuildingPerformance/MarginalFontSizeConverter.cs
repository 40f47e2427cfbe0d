using System.Globalization;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;

namespace Eltador.Views.BuildingPerformance;

/// <summary>
/// The share in a donut's hole: a whole percent in large type, smaller the more digits it has so a
/// "100%" fits the hole as well as a "7%".
/// </summary>
public static class MarginalFontSizeConverter
{
    private const double MaximumFontSize = 40;

    public static IDataTemplate Template { get; } = new FuncDataTemplate<object?>((value, _) => new TextBlock
    {
        Text = YearlyOverviewViewModel.FormatPercent(value),
        FontSize = GetFontSize(value),
        FontWeight = FontWeight.Bold,
        HorizontalAlignment = HorizontalAlignment.Center,
        VerticalAlignment = VerticalAlignment.Center,
    }, supportsRecycling: false);

    /// <summary>Each digit beyond the first takes a sixth off the type size.</summary>
    public static double GetFontSize(object? value)
    {
        var digits = value is null ? 1 : Math.Abs(System.Convert.ToInt64(value, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture).Length;
        return MaximumFontSize * (1 - (digits - 1) / 6.0);
    }
}
