using Eltador.License.Services;

namespace Eltador.ViewModels;

/// <summary>
/// Follows the licence sessions the windows open and tells whether the product's licence is active
/// now: operations that need it call <see cref="EnsureActive"/>, which throws
/// <see cref="InactiveLicenseException"/> until a session of the product is valid.
/// </summary>
public partial class ActiveLicenseGuard
{
    private ProductSessionState? _state;

    public ActiveLicenseGuard(IChaosSessionManager sessionManager, ProductId productId = ProductId.Eltador)
    {
        sessionManager.ProductSessionChanged += (_, e) =>
        {
            if (e.Session.ProductId == productId)
            {
                _state = e.CurrentState;
            }
        };
    }

    public bool IsActive => _state == ProductSessionState.Valid;

    public void EnsureActive()
    {
        if (!IsActive)
        {
            throw new InactiveLicenseException();
        }
    }
}
