/*
 * Adds the license and trial prompt switches, each read from and written to the same Data object
 * that the constructor loads and Save writes. The developer flag comes from the environment
 * instead, and is never saved.
 */
namespace Eltador.ViewModels;

public partial class ProjectSettings
{
    /// <summary>Names the switch that opens the developer tab of the general settings.</summary>
    public const string DeveloperVariable = "ELTADOR_DEVELOPER";

    public bool ShowLicenseExpirationWindow
    {
        get => _data.ShowLicenseExpirationWindow;
        set => _data.ShowLicenseExpirationWindow = value;
    }

    /// <summary>
    /// Only the exact value "1" turns it on; "true" does not.
    /// </summary>
    public bool IsDeveloper => Environment.GetEnvironmentVariable(DeveloperVariable) == "1";

    public bool ShowTrialSurvey
    {
        get => _data.ShowTrialSurvey;
        set => _data.ShowTrialSurvey = value;
    }

    public DateTime? TrialSurveyReminderDate
    {
        get => _data.TrialSurveyReminderDate;
        set => _data.TrialSurveyReminderDate = value;
    }

    private sealed partial class Data
    {
        /// <summary>
        /// A switch missing from the file keeps its true default.
        /// </summary>
        public bool ShowLicenseExpirationWindow { get; set; } = true;
        public bool ShowTrialSurvey { get; set; } = true;
        public DateTime? TrialSurveyReminderDate { get; set; }
    }
}
