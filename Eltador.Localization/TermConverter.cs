using System.Globalization;
using Avalonia.Data.Converters;

namespace Eltador.Localization;

/// <summary>
/// Turns a localized text into the text shown. The texts hold their terms already written out,
/// so a string passes through unchanged and anything else gives its string form.
/// </summary>
public class TermConverter : IValueConverter
{
	public static TermConverter Instance { get; } = new();

	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		=> value is string text ? text : value?.ToString();

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}
