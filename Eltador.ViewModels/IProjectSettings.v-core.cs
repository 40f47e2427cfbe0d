namespace Eltador.ViewModels;

public partial interface IProjectSettings
{
    /// <summary>Whether the customer satisfaction survey is still to be offered.</summary>
    bool ShowCustomerSatisfactionSurvey { get; set; }
}
