/*
 * Turns a bound BimTrackImage into a displayable image. It prefers the thumbnail address, then the
 * full address, then a packaged default icon, and passes the chosen Uri to the shared
 * ImageConverter instance. Converting back is not supported.
 */
using Avalonia.Data.Converters;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.BimTrack.DTOs;
using System;
using System.Globalization;

namespace Eltador.Views.Collaboration;

public class BimTrackImageIconConverter : IValueConverter
{
    public static BimTrackImageIconConverter Instance { get; } = new();
    private static readonly Uri FallbackIcon = new Uri("avares://Eltador.Views/Resources/CollaborationIcons/bimtrack-default.png");

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var image = value as BimTrackImage;

        // A null value, or one that is not a BimTrackImage, makes image null, so both lookups give
        // null and the default icon is used.
        var uri = image?.ThumbnailUrl
                  ?? image?.Url
                  ?? FallbackIcon;

        return MarkupSingletonValueConverter<ImageConverter>.Instance.Convert(uri, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
