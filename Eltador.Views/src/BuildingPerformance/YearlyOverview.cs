namespace Eltador.Views.BuildingPerformance
{
    /// <summary>
    /// Describes the yearly overview for passed and failed rooms.
    /// </summary>
    /// <param name="Passed">Total number of passed rooms.</param>
    /// <param name="PassedPercentage">Percentage of passed rooms.</param>
    /// <param name="Failed">Total number of failed rooms.</param>
    /// <param name="FailedPercentage">Percentage of failed rooms.</param>
    public record YearlyOverview(
        int Passed,
        int PassedPercentage,
        int Failed,
        int FailedPercentage);
}
