/*
 * Turns a PanoramaViewModel into the localized stereo or mono type name through one shared
 * instance, and converts in one direction only.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Eltador.Localization;
using Eltador.ViewModels.Uploads;

namespace Eltador.Views.Settings.Account.Converters;

using Panorama = Eltador.Localization.Panorama;

public class PanoramaTypeConverter : IValueConverter
{
    public static PanoramaTypeConverter Instance { get; } = new PanoramaTypeConverter();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any other value, including null, yields UnsetValue so the binding uses its fallback.
        return value is PanoramaViewModel panoramaViewModel
            ? panoramaViewModel.IsStereo
               ? Panorama.Type_Stereo_Name
               : Panorama.Type_Mono_Name
            : AvaloniaProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
