/*
 * Formats a LightViewModel's intensity as a rounded number followed by the unit that the view
 * model reports.
 */
using System;
using Avalonia;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.LightManagement;

namespace Eltador.Views.LightManagement
{
    public sealed class LightViewModelToIntensityStringConverter : MarkupValueConverter
    {
        public override Object Convert(Object value, System.Type targetType, Object? parameter, System.Globalization.CultureInfo culture) 
        {
            LightViewModel? data = value as LightViewModel;
            if (data == null)
            {
                // Anything other than a LightViewModel, including null, returns UnsetValue, so the
                // binding falls back to its own default instead of showing text.
                return AvaloniaProperty.UnsetValue;
            }

            // "N0" adds group separators and no decimals, using the current culture rather than
            // the culture argument. Under en-US, 12345 becomes "12,345".
            return data.Intensity.ToString("N0") + " " + data.GetIntensityUnit();
        }
    }
}
