/*
 * Decides whether a control is enabled from two bound values, a number and a flag that turns the
 * number check on; IsReverse flips which end of the range enables it.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Eltador.Views.Materials.Converters;

public class AlbedoDiffuseIsEnabledConverter : IMultiValueConverter
{
    public static AlbedoDiffuseIsEnabledConverter Instance = new();

    public bool IsReverse { get; set; }

    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values.Count < 2)
        {
            return true;
        }

        // Any second value other than a boxed true, including null, leaves the control enabled.
        if (values[1] is not true)
        {
            return true;
        }

        if (IsReverse)
        {
            return values[0] is > 0d; // Greater than 0: Enabled
        }

        // Only a boxed double can match, so 1.0 gives false, and an int or null also gives false.
        return values[0] is < 1d; // Less than 1: Enabled
    }
}
