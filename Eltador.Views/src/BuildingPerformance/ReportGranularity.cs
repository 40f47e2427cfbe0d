/*
 * Selects whether a report is broken down per year or per month.
 */
namespace Eltador.Views.BuildingPerformance;

public enum ReportGranularity
{
    Yearly,
    Monthly,
}
