/*
 * Looks up the root object of the markup being loaded and returns the culture of its window's
 * product; any root other than a NotificationWindow ends loading with an exception.
 */
using System;
using Avalonia.Markup.Xaml;

namespace Chaos.NotificationManager;

/// <summary>
/// A XAML markup extension returning the culture of the product shown by the
/// <see cref="NotificationWindow"/> currently being built.
/// </summary>
internal class WindowCultureExtension
{
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        // Null when the service is missing or of another type.
        var sourceProvider = serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;

        if (sourceProvider is not null
            && sourceProvider.RootObject is NotificationWindow window)
            return window.Product.Culture;

        throw new InvalidOperationException("XAML root element must derive from NotificationWindow.");
    }
}
