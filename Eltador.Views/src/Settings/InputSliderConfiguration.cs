/*
 * Declares attached properties that any TemplatedControl can carry to describe an input slider:
 * its range, step sizes, whether steps may be fractional, display format, unit symbol, and scale
 * with its exponent. Each property is registered with this static class as owner. The matching
 * static Get and Set pairs follow Avalonia's naming convention, so markup can set them as
 * InputSliderConfiguration.Name. Nothing here reads the values. A control template or code that
 * consumes them must pull them through the getters or bind to the properties.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Settings
{
	public static class InputSliderConfiguration
	{
		/// <summary>
		/// No default is given, so Minimum starts at 0 until set.
		/// </summary>
		public static readonly AttachedProperty<double> MinimumProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, double>("Minimum", typeof(InputSliderConfiguration));

		/// <summary>
		/// Also defaults to 0, so an unconfigured control has Minimum equal to Maximum.
		/// </summary>
		public static readonly AttachedProperty<double> MaximumProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, double>("Maximum", typeof(InputSliderConfiguration));

		/// <summary>
		/// Defaults to false when not set.
		/// </summary>
		public static readonly AttachedProperty<bool> IncrementFractionallyProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, bool>("IncrementFractionally",
				typeof(InputSliderConfiguration));

		/// <summary>
		/// Defaults to whatever RangeBase registers for its own SmallChange, so an unset value
		/// matches a stock slider's step.
		/// </summary>
		public static readonly AttachedProperty<double> SmallChangeProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, double>("SmallChange", typeof(InputSliderConfiguration),
				RangeBase.SmallChangeProperty.GetDefaultValue(typeof(RangeBase)));

		/// <summary>
		/// Borrows RangeBase's default in the same way as SmallChange.
		/// </summary>
		public static readonly AttachedProperty<double> LargeChangeProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, double>("LargeChange", typeof(InputSliderConfiguration),
				RangeBase.LargeChangeProperty.GetDefaultValue(typeof(RangeBase)));

		/// <summary>
		/// N0 prints whole numbers with group separators. For example, 1234.4 becomes "1,234" under
		/// an English culture.
		/// </summary>
		public static readonly AttachedProperty<string> StringFormatProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, string>("StringFormat", typeof(InputSliderConfiguration),
				"N0");

		/// <summary>
		/// No default, so the symbol is null until set; the getter is typed string? to reflect
		/// that.
		/// </summary>
		public static readonly AttachedProperty<string> UnitSymbolProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, string>("UnitSymbol",
				typeof(InputSliderConfiguration));

		/// <summary>
		/// Unset, this holds the enum's zero value.
		/// </summary>
		public static readonly AttachedProperty<InputSliderScale> ScaleProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, InputSliderScale>("Scale",
				typeof(InputSliderConfiguration));

		/// <summary>
		/// Defaults to 2 when not set.
		/// </summary>
		public static readonly AttachedProperty<double> ScaleExponentProperty =
			AvaloniaProperty.RegisterAttached<TemplatedControl, double>("ScaleExponent",
				typeof(InputSliderConfiguration), 2);

		public static double GetMinimum(TemplatedControl obj)
		{
			return obj.GetValue(MinimumProperty);
		}

		public static void SetMinimum(TemplatedControl obj, double value)
		{
			obj.SetValue(MinimumProperty, value);
		}

		public static double GetMaximum(TemplatedControl obj)
		{
			return obj.GetValue(MaximumProperty);
		}

		public static void SetMaximum(TemplatedControl obj, double value)
		{
			obj.SetValue(MaximumProperty, value);
		}

		public static bool GetIncrementFractionally(TemplatedControl obj)
		{
			return obj.GetValue(IncrementFractionallyProperty);
		}

		public static void SetIncrementFractionally(TemplatedControl obj, bool value)
		{
			obj.SetValue(IncrementFractionallyProperty, value);
		}

		public static double GetSmallChange(TemplatedControl obj)
		{
			return obj.GetValue(SmallChangeProperty);
		}

		public static void SetSmallChange(TemplatedControl obj, double value)
		{
			obj.SetValue(SmallChangeProperty, value);
		}

		public static double GetLargeChange(TemplatedControl obj)
		{
			return obj.GetValue(LargeChangeProperty);
		}

		public static void SetLargeChange(TemplatedControl obj, double value)
		{
			obj.SetValue(LargeChangeProperty, value);
		}

		public static string? GetStringFormat(TemplatedControl obj)
		{
			return obj.GetValue(StringFormatProperty);
		}

		public static void SetStringFormat(TemplatedControl obj, string? value)
		{
			obj.SetValue(StringFormatProperty, value);
		}

		public static string? GetUnitSymbol(TemplatedControl obj)
		{
			return obj.GetValue(UnitSymbolProperty);
		}

		public static void SetUnitSymbol(TemplatedControl obj, string? value)
		{
			obj.SetValue(UnitSymbolProperty, value);
		}

		public static InputSliderScale GetScale(TemplatedControl obj)
		{
			return obj.GetValue(ScaleProperty);
		}

		public static void SetScale(TemplatedControl obj, InputSliderScale value)
		{
			obj.SetValue(ScaleProperty, value);
		}

		public static double GetScaleExponent(TemplatedControl obj)
		{
			return obj.GetValue(ScaleExponentProperty);
		}

		public static void SetScaleExponent(TemplatedControl obj, double value)
		{
			obj.SetValue(ScaleExponentProperty, value);
		}
	}
}
