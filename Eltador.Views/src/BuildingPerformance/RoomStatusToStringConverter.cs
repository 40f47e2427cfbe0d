/*
 * Maps a RoomStatus to its localized label from the building performance resources, with separate
 * texts for passed and failed. Every other input, whether an unnamed status, null or a value of
 * another type, falls back to the unknown-status text.
 */
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.BuildingPerformance;
using static Eltador.Localization.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance
{
    /// <summary>
    /// Converter that returns a string for the <see cref="RoomStatus"/>.
    /// </summary>
    public sealed class RoomStatusToStringConverter : MarkupSingletonValueConverter<RoomStatusToStringConverter>
    {
        /// <inheritdoc/>
        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
#pragma warning disable IDE0066 // Convert switch statement to expression
            switch (value)
#pragma warning restore IDE0066 // Convert switch statement to expression
            {
                case RoomStatus roomStatus:
                    // Statuses other than Passed and Failed take the discard arm, which gives the
                    // same unknown text as the non-RoomStatus fallback below.
                    return roomStatus switch
                    {
                        RoomStatus.Passed => ThermalComfort_PassedRoomStatus,
                        RoomStatus.Failed => ThermalComfort_FailedRoomStatus,
                        _ => ThermalComfort_UnknownRoomStatus,
                    };
                default:
                    return ThermalComfort_UnknownRoomStatus;
            }
        }
    }
}
