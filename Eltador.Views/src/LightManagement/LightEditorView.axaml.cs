/*
 * Maps a numeric scale offset to a localized label for the light editor and exposes the converter
 * as a shared static instance for bindings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;

using Eltador.AvaloniaTheme;

using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

using Eltador.Views.ValueConverter;

using Avalonia.Data;
using Avalonia.Data.Converters;

using static Eltador.Localization.LightManagement;

namespace Eltador.Views.LightManagement;

public partial class LightEditorView : UserControl
{
	public LightEditorView()
	{
		this.InitializeComponent();
	}

	private sealed class ScaleToMixedLabelConverter : IValueConverter
	{
		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is double scaleValue)
			{
				// Exactly zero is shown as the plain mixed label, checked before the range limits.
				if (scaleValue == 0)
				{
					return LightProperty_Mixed;
				}
				else if (scaleValue <= -10)
				{
					// Values at or beyond ten in either direction, such as -12, collapse to the
					// minimum or maximum label.
					return LightProperty_Minimum;
				}
				else if (scaleValue >= 10)
				{
					return LightProperty_Maximum;
				}
				else
				{
					if (scaleValue > 0)
					{
						return String.Format(LightProperty_Mixed_Increased, scaleValue);
					}

					if (scaleValue < 0)
					{
						// Negated so the label shows a magnitude: -4 formats the decreased text
						// with 4.
						return string.Format(LightProperty_Mixed_Decreased, -scaleValue);
					}
				}
			}
					
			// Non-double input leaves the bound target unchanged.
			return BindingOperations.DoNothing;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// One-way only; writing the label back is unsupported.
			throw new NotSupportedException();
		}
	}

	public static readonly IValueConverter ScaleToMixedLabel = new ScaleToMixedLabelConverter();
}
