using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance
{
    /// <summary>
    /// Contains the settings to export a building performance report.
    /// </summary>
    public record ReportExportSettings
    {
        /// <summary>
        /// Gets the report type.
        /// </summary>
        public required ReportType ReportType { get; init; }

        /// <summary>
        /// Gets the unit system to use.
        /// </summary>
        public required UnitSystem UnitSystem { get; init; }

        /// <summary>
        /// Gets the file path to export to.
        /// </summary>
        public required string FilePath { get; init; }
    }
}
