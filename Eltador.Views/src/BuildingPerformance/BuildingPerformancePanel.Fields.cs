/*
 * Holds the panel's view models, engine, room visualiser, notification, report export, progress
 * overlay and room detection services. All of them are readonly, so each is set once by the
 * constructor and never replaced.
 */
using System;
using Eltador.BuildingPerformance;
using Eltador.Progress;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

// The fields the panel's constructor fills from the window's scope.
public partial class BuildingPerformancePanel
{
    private readonly BuildingPerformancePanelViewModel _viewModel;
    private readonly BuildingPerformanceSettingsViewModel _settingsViewModel;
    private readonly IBuildingPerformanceRoomVisualizator _roomVisualizator;
    private readonly IBuildingPerformanceEngine _engine;
    private readonly BuildingPerformanceState _buildingPerformanceState;
    private readonly ThermalComfortPanelViewModel _thermalComfortPanelViewModel;
    private readonly IToastNotificationService _toastNotificationService;
    /// <summary>
    /// Creates the report export dialog on demand rather than holding one dialog from construction.
    /// </summary>
    private readonly Func<ReportExportDialog> _reportExportDialogFactory;
    private readonly IReportExportService _reportExportService;
    private readonly IRendererProgressOverlay _rendererProgressWindowOverlay;
    private readonly RoomDetectionHandler _roomDetectionHandler;
}
