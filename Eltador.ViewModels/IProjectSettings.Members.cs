namespace Eltador.ViewModels;

public partial interface IProjectSettings
{
    /// <summary>The address of the Veras web app the Veras window loads.</summary>
    string VerasEndpoint { get; }

    /// <summary>Whether the customer satisfaction survey is still to be offered.</summary>
    bool ShowCustomerSatisfactionSurvey { get; set; }

    /// <summary>Whether the trial and expiry dialog may show when the licence ends within 14 days.</summary>
    bool ShowLicenseExpirationWindow { get; set; }

    /// <summary>Opens the developer tab of the general settings in release builds.</summary>
    bool IsDeveloper { get; }

    /// <summary>Whether the trial survey is still to be offered.</summary>
    bool ShowTrialSurvey { get; set; }

    /// <summary>When the trial survey is offered again (UTC); null when no reminder is set.</summary>
    DateTime? TrialSurveyReminderDate { get; set; }
}
