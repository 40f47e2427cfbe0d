/*
 * Multi-binding converter that reports whether the first bound value occurs in the second, which
 * must be an enumerable. Items are compared with object.Equals in enumeration order, and the scan
 * stops at the first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data.Converters;

namespace Eltador.Views.ValueConverter;

[SuppressMessage("ReSharper", "UnusedType.Global")]
public class ContainsValueConverter : IMultiValueConverter
{
    public static ContainsValueConverter Instance { get; } = new ContainsValueConverter();

    public object? Convert(
        IList<object?> values,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        // While any binding is still unresolved, UnsetValue is passed on instead of a premature
        // false.
        if (values.Any(a => a == AvaloniaProperty.UnsetValue))
        {
            return AvaloniaProperty.UnsetValue;
        }

        // Expects at least two values: index 0 is the item to find and index 1 is the collection.
        var target = values[0];
        // A null or non-enumerable collection counts as "not contained" and gives false.
        if (values[1] is not IEnumerable source)
        {
            return false;
        }

        foreach (object? sourceItem in source)
        {
            if (Equals(sourceItem, target))
            {
                return true;
            }
        }

        return false;
    }
}
