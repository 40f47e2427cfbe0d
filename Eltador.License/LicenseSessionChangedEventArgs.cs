/*
 * Event data that carries the licence session a change concerns.
 */
namespace Eltador.License.Services;

public class LicenseSessionChangedEventArgs(ILicenseSession session) : EventArgs
{
    public ILicenseSession Session { get; } = session;
}
