using System.Globalization;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Eltador.AvaloniaTheme;

/// <summary>A value converter that can be written as a markup extension: <c>Converter={theme:SomeConverter}</c>.</summary>
public abstract class MarkupValueConverter : MarkupExtension, IValueConverter
{
    public abstract object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture);

    public virtual object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    public override object ProvideValue(IServiceProvider serviceProvider) => this;
}

/// <summary>A markup converter with one shared instance.</summary>
public abstract class MarkupSingletonValueConverter<T> : MarkupValueConverter where T : MarkupSingletonValueConverter<T>, new()
{
    public static T Instance { get; } = new();

    public override object ProvideValue(IServiceProvider serviceProvider) => Instance;
}

/// <summary>Whether the value equals the parameter (compared as strings when the types differ, so enum names work).</summary>
public class IsEqualConverter : MarkupSingletonValueConverter<IsEqualConverter>
{
    public static readonly object CrossIsEqualParam = "Cross";
    public static readonly object SpotIsEqualParam = "Spot";
    public static readonly object NoneIsEqualParam = "None";
    public static readonly object ManualEnumIsEqualParam = "Manual";
    public static readonly object ProfileEnumIsEqualParam = "Profile";

    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => AreEqual(value, parameter);

    internal static bool AreEqual(object? value, object? parameter) =>
        Equals(value, parameter)
        || (value is not null && parameter is not null && string.Equals(value.ToString(), parameter.ToString(), StringComparison.Ordinal));
}

/// <summary>Whether the value differs from the parameter.</summary>
public class NotEqualConverter : MarkupSingletonValueConverter<NotEqualConverter>
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => !IsEqualConverter.AreEqual(value, parameter);
}

/// <summary>Two-way equality for radio buttons: checked when the value equals the parameter; checking it sets the parameter.</summary>
public class IsEqualTwoWayConverter : MarkupSingletonValueConverter<IsEqualTwoWayConverter>
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => IsEqualConverter.AreEqual(value, parameter);

    public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? parameter : BindingOperations.DoNothing;
}

public enum Comparison
{
    Equal,
    Is = Equal,
    NotEqual,
    LessThan,
    LessThanOrEqual,
    GreaterThan,
    GreaterThanOrEqual,
    GreaterOrEqual = GreaterThanOrEqual,

    /// <summary>Not a comparison: a share (0..1) scaled to a whole percent, through TrueExpression's converter; null gives FalseExpression's null text.</summary>
    Scaling,
}

/// <summary>Compares the value with the parameter; gives TrueExpression or FalseExpression (true/false when unset).</summary>
public class CompareConverter : MarkupValueConverter
{
    public CompareConverter()
    {
    }

    public CompareConverter(Comparison comparison)
    {
        Comparison = comparison;
    }

    public Comparison Comparison { get; set; } = Comparison.Equal;

    public object? TrueExpression { get; set; } = true;

    public object? FalseExpression { get; set; } = false;

    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (Comparison == Comparison.Scaling)
        {
            return Scale(value, targetType, culture);
        }

        int? order = null;
        if (value is not null && parameter is not null)
        {
            try
            {
                order = System.Convert.ToDouble(value, CultureInfo.InvariantCulture).CompareTo(System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture));
            }
            catch (Exception exception) when (exception is FormatException or InvalidCastException)
            {
                order = IsEqualConverter.AreEqual(value, parameter) ? 0 : null;
            }
        }

        var result = Comparison switch
        {
            Comparison.Equal => order == 0 || (value is null && parameter is null),
            Comparison.NotEqual => order != 0 && !(value is null && parameter is null),
            Comparison.LessThan => order < 0,
            Comparison.LessThanOrEqual => order <= 0,
            Comparison.GreaterThan => order > 0,
            _ => order >= 0,
        };
        return result ? TrueExpression : FalseExpression;
    }

    private object? Scale(object? value, Type targetType, CultureInfo culture)
    {
        if (value is null)
        {
            return FalseExpression is Binding { TargetNullValue: var nullText } ? nullText : FalseExpression;
        }

        var percent = Math.Round(System.Convert.ToDouble(value, culture) * 100);
        return TrueExpression is Binding { Converter: { } converter } ? converter.Convert(percent, targetType, null, culture) : percent;
    }
}

/// <summary>Turns an image source (a bitmap, a Skia bitmap, a URI or a path) into an Avalonia bitmap; null when it can't.</summary>
public class ImageConverter : MarkupSingletonValueConverter<ImageConverter>
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Convert(value, targetType);

    public static object? Convert(object? value, Type? targetType)
    {
        try
        {
            return value switch
            {
                null => null,
                IImage image => image,
                byte[] bytes => new Bitmap(new MemoryStream(bytes)),
                Stream stream => new Bitmap(stream),
                Uri { Scheme: "avares" } uri => new Bitmap(AssetLoader.Open(uri)),
                Uri { IsFile: true } uri => new Bitmap(uri.LocalPath),
                string path when path.StartsWith("avares://", StringComparison.Ordinal) => new Bitmap(AssetLoader.Open(new Uri(path))),
                string path when File.Exists(path) => new Bitmap(path),
                _ when value.GetType().FullName == "SkiaSharp.SKBitmap" => FromSkia(value),
                _ => null,
            };
        }
        catch (Exception exception) when (exception is IOException or ArgumentException or NotSupportedException or InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>Encodes a Skia bitmap as PNG (through its own Encode method) and decodes that.</summary>
    private static Bitmap? FromSkia(object skBitmap)
    {
        var skia = skBitmap.GetType().Assembly;
        var format = Enum.Parse(skia.GetType("SkiaSharp.SKEncodedImageFormat")!, "Png");
        var encode = skBitmap.GetType().GetMethod("Encode", new[] { format.GetType(), typeof(int) });
        var data = encode?.Invoke(skBitmap, new[] { format, 100 });
        var bytes = data?.GetType().GetMethod("ToArray", Type.EmptyTypes)?.Invoke(data, null) as byte[];
        return bytes is null ? null : new Bitmap(new MemoryStream(bytes));
    }
}

/// <summary><c>{theme:Bitmap 'avares://…'}</c>: the bitmap at that address.</summary>
public class BitmapExtension : MarkupExtension
{
    public BitmapExtension(string source)
    {
        Source = source;
    }

    public string Source { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => new Bitmap(AssetLoader.Open(new Uri(Source)));
}

/// <summary>The file name of a path.</summary>
public class FileNameFromPathConverter : MarkupSingletonValueConverter<FileNameFromPathConverter>
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string path ? Path.GetFileName(path) : value;
}

/// <summary>"camelCaseText" or "CamelCase" gives "Camel case text".</summary>
public class CamelCaseConverter : MarkupSingletonValueConverter<CamelCaseConverter>
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var text = value?.ToString();
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        var words = Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])", " ").ToLowerInvariant();
        return char.ToUpperInvariant(words[0]) + words[1..];
    }
}

/// <summary>Shortens large numbers: 1,500 gives "1.5k", 2,000,000 gives "2M".</summary>
public class AdjustingLargeValuesConverter : MarkupSingletonValueConverter<AdjustingLargeValuesConverter>
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is null)
        {
            return null;
        }

        var number = System.Convert.ToDouble(value, culture);
        return Math.Abs(number) switch
        {
            >= 1_000_000 => (number / 1_000_000).ToString("0.#", culture) + "M",
            >= 1_000 => (number / 1_000).ToString("0.#", culture) + "k",
            _ => number.ToString("0.##", culture),
        };
    }
}

/// <summary>A text as a click-tracking id: the characters an id may not hold are removed.</summary>
public class ClickTrackingIdConverter : MarkupSingletonValueConverter<ClickTrackingIdConverter>
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is null ? null : ClickTracking.IdentifierValidator.Replace(value.ToString()!, string.Empty);
}

/// <summary>The first value of a multi-binding that is set.</summary>
public class FirstNonNullValueConverter : IMultiValueConverter
{
    public static FirstNonNullValueConverter Instance { get; } = new();

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture) =>
        values.FirstOrDefault(v => v is not null && v != AvaloniaProperty.UnsetValue);
}

/// <summary>The first item of a sequence.</summary>
public class FirstOrDefaultConverter : MarkupSingletonValueConverter<FirstOrDefaultConverter>
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is System.Collections.IEnumerable items and not string ? items.Cast<object?>().FirstOrDefault() : value;
}

/// <summary>Formats a number with the standard format <see cref="NumberStyle"/> (for example N0, P1, F2).</summary>
public class NumberFormatConverter : MarkupValueConverter
{
    public string NumberStyle { get; set; } = "N0";

    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is IFormattable number ? number.ToString(ToFormat(parameter as string ?? NumberStyle), culture) : value;

    /// <summary>The style "Number" stands for a whole number with group separators.</summary>
    private static string ToFormat(string style) => style == "Number" ? "N0" : style;
}

/// <summary>Multiplies a number by <see cref="Scale"/> (or by the parameter) and rounds it to a whole number, as the
/// views show it (a share of 0.2033 with scale 100 as "20%").</summary>
public class ScaledValueConverter : MarkupValueConverter
{
    public double Scale { get; set; } = 1;

    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is null)
        {
            return null;
        }

        var scale = parameter is null ? Scale : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        return Math.Round(System.Convert.ToDouble(value, culture) * scale);
    }

    public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var scale = parameter is null ? Scale : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        return value is null ? null : System.Convert.ToDouble(value, culture) / scale;
    }
}

/// <summary>The value when it fits the target type, else null.</summary>
public class TargetTypeOrNullConverter : IValueConverter
{
    public static TargetTypeOrNullConverter Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is not null && targetType.IsInstanceOfType(value) ? value : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Convert(value, targetType, parameter, culture);
}

/// <summary>The text a physical key is shown with: "A", "5", "F1", "Space".</summary>
public static class PhysicalKeyToStringConverter
{
    public static string Convert(PhysicalKey key)
    {
        var name = key.ToString();
        if (name.StartsWith("Digit", StringComparison.Ordinal) || name.StartsWith("Numpad", StringComparison.Ordinal) && name.Length == 7)
        {
            return name[^1..];
        }

        return name switch
        {
            "ArrowUp" => "↑",
            "ArrowDown" => "↓",
            "ArrowLeft" => "←",
            "ArrowRight" => "→",
            _ => name,
        };
    }
}
