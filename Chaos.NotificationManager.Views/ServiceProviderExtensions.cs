/*
 * Lets XAML-built controls ask the markup's service provider for the culture of the window's product.
 */
namespace Chaos.NotificationManager;

internal static class ServiceProviderExtensions
{
    public static System.Globalization.CultureInfo GetCulture(this IServiceProvider serviceProvider)
        => LocalisedStringExtension.GetCulture(serviceProvider);
}
