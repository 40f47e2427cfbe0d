using Avalonia;

namespace Eltador.Views.BuildingPerformance;

/// <summary>How a room's comfort goals are set: by manual setpoints or by an operation profile.</summary>
public enum SetpointMode
{
    Manual,
    Profile,
}

/// <summary>How a room with a facade crossing the comfort limits performs overall.</summary>
public enum CrossPerformance
{
    None,
    Spot,
    Cross,
}

/// <summary>
/// The comfort results of one part of a room's year (all hours, the heating or the cooling season):
/// shares are fractions (0..1), the temperature goal in °C.
/// </summary>
public record ThermalComfortData(
    double PassedHourPercentage,
    double PassedPercentage,
    SetpointMode ManualOrProfile,
    string? ProfileName,
    double TemperatureGoal);

/// <summary>The comfort results of a room whose facade crosses the comfort limits (shares are fractions).</summary>
public record CrossingFacadeData(
    string RoomUrl,
    CrossPerformance CrossPerformance,
    double CrossCompliance,
    double CrossPassedPercentage,
    double CrossPassed,
    double OverheatingPassed,
    double HeatingPassed);

/// <summary>
/// The comfort results an element of the comfort report (a donut segment, a legend entry, a room)
/// carries for its tooltip; inherited, so a tooltip's content reads them from the element it
/// belongs to.
/// </summary>
public static class ThermalComfortElement
{
    public static readonly AttachedProperty<CrossingFacadeData?> CrossingFacadeDataProperty =
        AvaloniaProperty.RegisterAttached<AvaloniaObject, CrossingFacadeData?>("CrossingFacadeData", typeof(ThermalComfortElement), inherits: true);

    public static readonly AttachedProperty<ThermalComfortData?> TotalDataProperty =
        AvaloniaProperty.RegisterAttached<AvaloniaObject, ThermalComfortData?>("TotalData", typeof(ThermalComfortElement), inherits: true);

    public static readonly AttachedProperty<ThermalComfortData?> HeatingDataProperty =
        AvaloniaProperty.RegisterAttached<AvaloniaObject, ThermalComfortData?>("HeatingData", typeof(ThermalComfortElement), inherits: true);

    public static readonly AttachedProperty<ThermalComfortData?> CoolingDataProperty =
        AvaloniaProperty.RegisterAttached<AvaloniaObject, ThermalComfortData?>("CoolingData", typeof(ThermalComfortElement), inherits: true);

    /// <summary>The floor area the results are for, in m².</summary>
    public static readonly AttachedProperty<double?> RoomAreaProperty =
        AvaloniaProperty.RegisterAttached<AvaloniaObject, double?>("RoomArea", typeof(ThermalComfortElement), inherits: true);

    public static CrossingFacadeData? GetCrossingFacadeData(AvaloniaObject element) => element.GetValue(CrossingFacadeDataProperty);

    public static void SetCrossingFacadeData(AvaloniaObject element, CrossingFacadeData? value) => element.SetValue(CrossingFacadeDataProperty, value);

    public static ThermalComfortData? GetTotalData(AvaloniaObject element) => element.GetValue(TotalDataProperty);

    public static void SetTotalData(AvaloniaObject element, ThermalComfortData? value) => element.SetValue(TotalDataProperty, value);

    public static ThermalComfortData? GetHeatingData(AvaloniaObject element) => element.GetValue(HeatingDataProperty);

    public static void SetHeatingData(AvaloniaObject element, ThermalComfortData? value) => element.SetValue(HeatingDataProperty, value);

    public static ThermalComfortData? GetCoolingData(AvaloniaObject element) => element.GetValue(CoolingDataProperty);

    public static void SetCoolingData(AvaloniaObject element, ThermalComfortData? value) => element.SetValue(CoolingDataProperty, value);

    public static double? GetRoomArea(AvaloniaObject element) => element.GetValue(RoomAreaProperty);

    public static void SetRoomArea(AvaloniaObject element, double? value) => element.SetValue(RoomAreaProperty, value);
}
