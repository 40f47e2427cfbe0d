/*
 * Declares an inherited attached UnitSystem property, defaulting to Metric, with static get and
 * set helpers. An element that has no value of its own takes the value of its nearest ancestor
 * that sets one.
 */
using Avalonia;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

public static class UnitSystemProvider
{
    public static readonly AttachedProperty<UnitSystem> UnitSystemProperty =
        AvaloniaProperty.RegisterAttached<AvaloniaObject, UnitSystem>(
            "UnitSystem",
            typeof(UnitSystemProvider),
            UnitSystem.Metric,
            inherits: true
        );

    public static UnitSystem GetUnitSystem(AvaloniaObject element)
    {
        return element.GetValue(UnitSystemProperty);
    }

    public static void SetUnitSystem(AvaloniaObject element, UnitSystem value)
    {
        element.SetValue(UnitSystemProperty, value);
    }
}
