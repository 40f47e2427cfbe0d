/*
 * A value converter that passes data only from the control back to the source. Convert always
 * returns DoNothing, so source changes never update the target. ConvertBack turns a selected
 * AddressSuggestionViewModel into its GeoLocationAddress.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Eltador.ViewModels.SiteContext;

namespace Eltador.Views.BuildingPerformance
{
    public class SearchLocationSelectionConverter : IValueConverter
    {
        public static SearchLocationSelectionConverter Instance { get; } = new SearchLocationSelectionConverter();

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is AddressSuggestionViewModel vm)
            {
                return vm.GeoLocationAddress;
            }

            // For any other value, including null, DoNothing leaves the source property unchanged.
            return BindingOperations.DoNothing;
        }
    }
}
