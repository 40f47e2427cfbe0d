using Eltador.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance
{
    public partial class ReportExportService
    {
        /// <summary>The report's room-type text, which the views show too.</summary>
        internal static string RoomTypeName(RoomType? roomType) => ToLocalizedString(roomType)!;
    }
}

namespace Eltador.ViewModels.BuildingPerformance
{
    /// <summary>The display name of a room type (the unknown type's for anything else), as the report writes it.</summary>
    public static class RoomTypeToStringConverter
    {
        public static string Convert(object? value) => Views.BuildingPerformance.ReportExportService.RoomTypeName(value as RoomType?);
    }
}
