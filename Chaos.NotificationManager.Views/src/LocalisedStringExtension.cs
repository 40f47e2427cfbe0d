/*
 * Resolves localised text for XAML whose root is a NotificationWindow, always using the culture of
 * that window's Product. ProvideValue finds the root window through the service provider. It
 * returns a Converter bound to that window when the target property can hold an IValueConverter;
 * otherwise it looks up its own fixed key. The Converter turns bound keys or DisplayString values
 * into text.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml;
using Avalonia.Data.Converters;
using System;
using System.Globalization;
using System.Resources;

namespace Chaos.NotificationManager;

internal class LocalisedStringExtension
{
    /// <summary>
    /// Reads the LocalisedStrings resources embedded in this assembly; one instance is shared by
    /// all extensions and converters.
    /// </summary>
    private static readonly ResourceManager ResourceManager = new("Chaos.NotificationManager.LocalisedStrings.LocalisedStrings", typeof(LocalisedStringExtension).Assembly);

    /// <summary>
    /// Null after the parameterless constructor, which then supports only the converter path.
    /// </summary>
    private readonly LocalisedStringKey? _stringKey;

    public LocalisedStringExtension(LocalisedStringKey stringKey)
    {
        _stringKey = stringKey;
    }

    public LocalisedStringExtension()
    {
    }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        if (serviceProvider.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider { RootObject: NotificationWindow window })
        {
            // Excluding object matters because IValueConverter is assignable to object, so plain
            // object properties would otherwise receive a converter instead of text.
            if (serviceProvider.GetService(typeof(IProvideValueTarget)) is IProvideValueTarget { TargetProperty: IPropertyInfo { PropertyType: var propertyType } }
                && typeof(IValueConverter).IsAssignableTo(propertyType)
                && propertyType != typeof(object))
                return new Converter(window);
            
            if (_stringKey is not null)
                return GetString(_stringKey.Value, window.Product.Culture);

            throw new InvalidOperationException("A string key must be provided, unless the target property is IValueConverter.");
        }

        throw new InvalidOperationException("XAML root element must derive from NotificationWindow.");
    }

    public static CultureInfo GetCulture(IServiceProvider serviceProvider)
    {
        if (serviceProvider.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider { RootObject: NotificationWindow window })
            return window.Product.Culture;

        throw new InvalidOperationException("Root object must derive from NotificationWindow.");
    }

    /// <summary>
    /// When the resource has no entry, shows the key name in square brackets so a missing
    /// translation is visible rather than blank.
    /// </summary>
    public static string GetString(LocalisedStringKey key, CultureInfo culture) => ResourceManager.GetString(key.ToString(), culture) ?? $"[{key}]";

    private class Converter : IValueConverter
    {
        private NotificationWindow _window;

        public Converter(NotificationWindow window)
        {
            _window = window;
        }

        /// <summary>
        /// Ignores the binding's culture argument in favour of the window's product culture.
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is LocalisedStringKey stringKey)
                return GetString(stringKey, _window.Product.Culture);

            if (value is DisplayString displayString)
                return displayString[_window.Product.Culture]!;

            // Any other value type yields UnsetValue, so the binding produces no text.
            return AvaloniaProperty.UnsetValue;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Conversion runs one way only.
            throw new NotSupportedException();
        }
    }
}
