/*
 * Exposes the comfort report's localized tooltip texts as static properties, each forwarding to
 * one string of the imported localization class. The using static import lets those names resolve
 * without a class prefix. Each property is expression-bodied, so it reads its localization string
 * again on every access and nothing is stored here.
 */
using static Eltador.Localization.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

// The texts of the comfort report's donut tooltips (RoomComfortReportPanel.axaml reads them here).
public partial class ThermalComfortPanel
{
    public static string YearlyPassDonutItemTooltip_SIITT => ThermalComfort_Tooltip_HoursWithinThreshold;

    public static string YearlyPassDonutItemTooltip_SCIHT => ThermalComfort_Tooltip_HeatingHoursComfortable;

    public static string YearlyPassDonutItemTooltip_SCAHT => ThermalComfort_Tooltip_CoolingHoursComfortable;

    public static string YearlyPassDonutItemTooltip_PF => ThermalComfort_Tooltip_PassedManualSetpoints;

    public static string YearlyPassDonutItemTooltip_PPF => ThermalComfort_Tooltip_PassedOperationProfile;

    /// <summary>
    /// The five CrossingFacadeData properties from here on supply the labels for the
    /// crossing-facade results in the tooltip.
    /// </summary>
    public static string YearlyPassDonutItemTooltip_CrossingFacadeData_PerformanceIndicator => ThermalComfort_Tooltip_CrossingFacade_PerformanceIndicator;

    public static string YearlyPassDonutItemTooltip_CrossingFacadeData_ComfortPercentage => ThermalComfort_Tooltip_CrossingFacade_ComfortPercentage;

    public static string YearlyPassDonutItemTooltip_CrossingFacadeData_TotalComfortHoursWithinThreshold => ThermalComfort_Tooltip_CrossingFacade_TotalComfortHours;

    public static string YearlyPassDonutItemTooltip_CrossingFacadeData_OverheatingHours => ThermalComfort_Tooltip_CrossingFacade_OverheatingHours;

    public static string YearlyPassDonutItemTooltip_CrossingFacadeData_HeatingComfortPerformanceIndicator => ThermalComfort_Tooltip_CrossingFacade_HeatingComfort;
}
