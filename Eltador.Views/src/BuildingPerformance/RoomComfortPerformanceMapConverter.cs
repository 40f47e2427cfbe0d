/*
 * Value converter that yields true only when the bound value is a RoomEnergyType of one of the
 * three constant-temperature kinds. It yields false for any other value, including null or another
 * type, and conversion back is not supported.
 */
using Avalonia.Data.Converters;
using Eltador.ViewModels.BuildingPerformance;
using System.Globalization;

namespace Eltador.Views.BuildingPerformance
{
    public class RoomComfortPerformanceMapConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance, so bindings can reference one converter without creating their own.
        /// </summary>
        public static RoomComfortPerformanceMapConverter Instance { get; } = new RoomComfortPerformanceMapConverter();

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
#pragma warning disable IDE0066 // Convert switch statement to expression
            switch (value)
#pragma warning restore IDE0066 // Convert switch statement to expression
            {
                case RoomEnergyType energyType:
                    // Other RoomEnergyType members reach the break and end with false.
                    switch (energyType)
                    {
                        case RoomEnergyType.ConstantTemperatureC:
                        case RoomEnergyType.ConstantTemperatureH:
                        case RoomEnergyType.ConstantTemperatureCh:
                            return true;
                    }

                    break;
            }

            return false;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
