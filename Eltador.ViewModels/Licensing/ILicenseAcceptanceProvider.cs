namespace Eltador.ViewModels.Licensing;

/// <summary>Whether the user has accepted the licence agreement.</summary>
public partial interface ILicenseAcceptanceProvider
{
    bool IsLicenseAccepted { get; set; }
}
