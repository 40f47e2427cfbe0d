/*
 * Turns a RoomStatus into a short threshold hint: Passed gives "(>=99%)" and Failed gives
 * "(<99%)". Any other status, null, or a value of another type yields null.
 */
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.BuildingPerformance;
using System.Globalization;

namespace Eltador.Views.BuildingPerformance
{
    /// <summary>
    /// Converter that returns a help string for the <see cref="RoomStatus"/>.
    /// </summary>
    public sealed class RoomStatusToHelpStringConverter : MarkupSingletonValueConverter<RoomStatusToHelpStringConverter>
    {
        /// <inheritdoc/>
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
#pragma warning disable IDE0066 // Convert switch statement to expression
            switch (value)
#pragma warning restore IDE0066 // Convert switch statement to expression
            {
                case RoomStatus roomStatus:
                    // Unnamed enum values take the discard arm and return null, the same result as
                    // a non-RoomStatus value.
                    return roomStatus switch
                    {
                        RoomStatus.Passed => "(>=99%)",
                        RoomStatus.Failed => "(<99%)",
                        _ => default
                    };
                default:
                    return default;
            }
        }
    }
}
