/*
 * Calls each converter's singleton Instance directly, with the invariant culture and one assertion
 * per branch, so no window or binding is involved.
 */
using System.Globalization;
using Avalonia;
using Eltador.Views.Settings.Visual;
using Eltador.Views.ValueConverter;

namespace Eltador.Views.Tests;

/// <summary>The value converters of the settings and video views.</summary>
public class ValueConverterTests
{
    [Fact]
    public void EachBranchOfTheConvertersGivesItsValue()
    {
        var culture = CultureInfo.InvariantCulture;
        var scaled = ScaledNumberConverter.Instance;
        // 999 stays below the thousands step, 1000 becomes "1k", and -1500 becomes "-2k", so the
        // output is rounded to whole thousands and keeps its sign.
        Assert.Equal("999", scaled.Convert(999d, typeof(string), null, culture));
        Assert.Equal("1k", scaled.Convert(1000d, typeof(string), null, culture));
        Assert.Equal("-2k", scaled.Convert(-1500d, typeof(string), null, culture));
        // Parsing accepts an upper-case K suffix (2K gives 2000). Text it cannot read gives null
        // rather than an exception.
        Assert.Equal(2000d, scaled.ConvertBack("2K", typeof(double), null, culture));
        Assert.Null(scaled.ConvertBack("many", typeof(double), null, culture));

        // The converter parameter is the factor. A null value gives UnsetValue, and a null factor
        // passes 5 through as 5.0. Back-conversion divides 4 by 2, while an int target type gives
        // UnsetValue.
        Assert.Equal(AvaloniaProperty.UnsetValue, FactorConverter.Instance.Convert(null, typeof(double), 2d, culture));
        Assert.Equal(5d, FactorConverter.Instance.Convert(5, typeof(double), null, culture));
        Assert.Equal(2d, FactorConverter.Instance.ConvertBack(4d, typeof(double), 2d, culture));
        Assert.Equal(4d, FactorConverter.Instance.ConvertBack(4d, typeof(double), null, culture));
        Assert.Equal(AvaloniaProperty.UnsetValue, FactorConverter.Instance.ConvertBack(1d, typeof(int), 2d, culture));

        // PlusOne adds one going forward and subtracts one going back. π radians must give 180
        // degrees to 9 decimal places.
        Assert.Equal(1, PlusOneConverter.Instance.Convert(0, typeof(int), null, culture));
        Assert.Equal(0, PlusOneConverter.Instance.ConvertBack(1, typeof(int), null, culture));
        Assert.Equal(180d, (double)RadToDegreeConverter.Instance.Convert(Math.PI, typeof(double), null, culture), 9);
        Assert.Equal(AvaloniaProperty.UnsetValue, RadToDegreeConverter.Instance.Convert(null, typeof(double), null, culture));
        Assert.Equal("GPU", RenderQualityConverter.Instance.Convert(BasicTypes.RenderQuality.GPU, typeof(string), null, culture));
        // An enum value outside the defined members (99) gives an empty string instead of
        // throwing.
        Assert.Equal(string.Empty, ScreenshotResolutuionConverter.Instance.Convert((BasicTypes.ScreenshotResolution)99, typeof(string), null, culture));
    }
}
