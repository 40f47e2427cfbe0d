/*
 * Immutable snapshot of license and account status. LicenseServerHost and LicenseServerLocal are
 * recomputed from LicenseServerUri on every read.
 */
using Chaos.Accounts;
using Chaos.Accounts.Services;
using Eltador.Integration.Utils;
using Eltador.License;
using Eltador.License.Services;

namespace Eltador.Views.Licensing;

public record LicenseState
{
    public ChaosLicenseError? LicenseError { get; init; }

    public string? LicenseServerUri { get; init; }

    public string? LicenseServerHost
    {
        get
        {
            if (string.IsNullOrWhiteSpace(LicenseServerUri))
            {
                return null;
            }

            try
            {
                // A relative or malformed string makes the Uri constructor throw
                // UriFormatException, which is caught below.
                return new Uri(LicenseServerUri).Host;
            }
            catch (UriFormatException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A missing or unparsable URI makes the host null, so the server counts as local.
    /// </summary>
    public bool LicenseServerLocal => string.IsNullOrWhiteSpace(LicenseServerHost) || EndPointUtils.IsLoopbackOrAny(LicenseServerHost);

    public AccountState AccountState { get; init; }

    public ProductSessionState? SessionState { get; init; }

    public ProductSessionChangeReason? SessionChangeReason { get; init; }
}
