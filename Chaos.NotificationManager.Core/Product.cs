/*
 * A product the service shows notifications for, and the culture its texts are shown in.
 */
using System.Globalization;

namespace Chaos.NotificationManager;

public class Product(string productId, CultureInfo culture)
{
    public string ProductId { get; } = productId;

    public CultureInfo Culture { get; } = culture;
}
