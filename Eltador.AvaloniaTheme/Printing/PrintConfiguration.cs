/*
 * Fixed English texts for the printed report views; the {0} placeholders are filled by string
 * formatting, with a count of rooms or hours in the tooltips.
 */
namespace Eltador.AvaloniaTheme.Printing;

/// <summary>Texts of the printed (exported) report views.</summary>
public static class PrintConfiguration
{
    public static string YearlyPerformanceDonutTitle => "{0}";
    public static string YearlyAnnualComfortResults => "Annual comfort results";
    public static string YearlyFailDonutItemTooltip_M => "Failed: {0} rooms";
    public static string YearlyFailDonutItemTooltip_W => "Failed: {0} hours";
}
