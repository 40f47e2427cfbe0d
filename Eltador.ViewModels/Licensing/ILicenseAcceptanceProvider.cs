namespace Eltador.ViewModels.Licensing;

/// <summary>Whether the user has accepted the licence agreement.</summary>
public interface ILicenseAcceptanceProvider
{
    bool IsLicenseAccepted { get; }
}
