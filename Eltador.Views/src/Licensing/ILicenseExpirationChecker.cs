/*
 * Checks a product session's license expiration in the context of a window.
 */
using Eltador.AvaloniaTheme;

using Eltador.License.Services;

namespace Eltador.Views.Licensing
{
    public interface ILicenseExpirationChecker
    {
        void CheckLicenseExpiration(EltadorWindow window, IProductSession licenseSessionInfo);
    }
}
