/*
 * Produces a localized name for a horizon source id. Two bracketed ids get fixed names, and all
 * others go through a resource lookup.
 */
using Avalonia.Data.Converters;
using Eltador.Localization;
using System;
using System.Globalization;

namespace Eltador.Views.Settings.Visual
{
	public class HorizonSourceConverter : IValueConverter
	{
		public HorizonSourceConverter()
		{
		}

		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Non-string input, null included, is returned unchanged.
			return value is string id ? id switch
			{
				"[Clear]" => VisualSettings.Atmosphere_HorizonSource_Clear_Name,
				"[Skybox]" => VisualSettings.Atmosphere_HorizonSource_Skybox_Name,
				_ => GetHorizonName(id)
			} : value;
		}

		private static string? GetHorizonName(string value)
		{
			const string prefix = "Atmosphere.Horizon.";
			// Normalizes case to match resource keys, so "DESERT" becomes "Desert". The id must be
			// non-empty, since value[0] is read directly.
			string suffix = String.Concat(Char.ToUpperInvariant(value[0]), value[1..].ToLowerInvariant());
			// Looks up with VisualSettings.Culture, not the binding culture, and falls back to the
			// raw id when no entry exists.
			return VisualSettings.ResourceManager.GetString(prefix + suffix, VisualSettings.Culture) ?? value;
		}

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public static HorizonSourceConverter Instance { get; } = new HorizonSourceConverter();
	}
}
