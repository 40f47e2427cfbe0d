namespace Eltador.ViewModels;

public partial interface IProjectSettings
{
    /// <summary>Whether the trial and expiry dialog may show when the licence ends within 14 days.</summary>
    bool ShowLicenseExpirationWindow { get; set; }

    /// <summary>Opens the developer tab of the general settings in release builds.</summary>
    bool IsDeveloper { get; }
}
