/*
 * Maps a bound bool to one of two configurable strings. Any input that is not a bool, including
 * null, returns AvaloniaProperty.UnsetValue, which Avalonia treats as "no value" rather than as
 * text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.ValueConverter;

public sealed class BoolToStringConverter : MarkupValueConverter
{
    /// <summary>
    /// The string value of <see langword="true"/>.
    /// </summary>
    public string TrueString { get; set; } = true.ToString();

    /// <summary>
    /// The string value of <see langword="false"/>.
    /// </summary>
    public string FalseString { get; set; } = false.ToString();

    public override object Convert(
        object value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        if (value is not bool b)
        {
            return AvaloniaProperty.UnsetValue;
        }

        if (b == false)
        {
            return FalseString;
        }

        return TrueString;
    }
}
