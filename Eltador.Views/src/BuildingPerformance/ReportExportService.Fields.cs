namespace Eltador.Views.BuildingPerformance;

// The views the summary report takes its snapshots from.
public partial class ReportExportService
{
    private readonly DashboardView _dashboardView;
    private readonly RoomComfortReportPanel _yearlyRoomComfortReportPanel;
    private readonly RoomComfortReportPanel _monthlyRoomComfortReportPanel;
}
