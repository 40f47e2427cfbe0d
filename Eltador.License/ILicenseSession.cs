namespace Eltador.License.Services;

/// <summary>The licence a product's session holds, and the error the licence service gave for it.</summary>
public interface ILicenseSession
{
    ProductId ProductId { get; }
    ChaosLicenseError Error { get; }
    ProductLicense? License { get; }
}
