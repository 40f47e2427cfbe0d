using System.Diagnostics.CodeAnalysis;

namespace Eltador.License.Services;

/// <summary>
/// Errors a licence session reports. The order counts: the errors up to SessionTimeout mean that no
/// licence service answered, the ones after it come from an answering service.
/// </summary>
public enum ChaosLicenseError
{
    Unknown,
    SessionTimeout,
    ConnectionRefused,
    NoValidLicense,
    NoFreeSeat,
    NamedLicenseAlreadyInUse,
    NamedLicenseAvailable,
    NamedLicenseReserved,
    NamedLicenseLicenseNameDoesntMatch,
    SingleLicenseWrongUsername,
    SingleLicenseWrongAccount,
    Authorized,
}

public enum ProductSessionState
{
    Engaged,
    Valid,
    Terminated,
}

public enum ProductSessionChangeReason
{
    None,
    RenewalFailed,
    Conflict,
}

/// <summary>The kind of a licence; its number is what the product reports to its web pages.</summary>
public enum LicenseType
{
    None,
    Trial,
    Commercial,
}

public class ProductLicense
{
    public LicenseType? Type { get; init; }
    public bool IsCommercial { get; init; }
    public bool IsTrial { get; init; }
    public DateTime? ExpirationDate { get; init; }
}

/// <summary>A licence session of one product; disposing it gives the licence back.</summary>
public interface IProductSession : IDisposable
{
    ProductId ProductId { get; }
    ProductSessionState State { get; }
    ChaosLicenseError Error { get; }
    ProductLicense? License { get; }
}

public class ProductSessionChangedEventArgs(IProductSession session, ProductSessionState previousState, ProductSessionChangeReason reason) : EventArgs
{
    public IProductSession Session { get; } = session;
    public ProductSessionState PreviousState { get; } = previousState;
    public ProductSessionState CurrentState => Session.State;
    public ProductSessionChangeReason Reason { get; } = reason;
}

/// <summary>Opens licence sessions with the licence service.</summary>
public interface IChaosSessionManager
{
    event EventHandler<ProductSessionChangedEventArgs>? ProductSessionChanged;

    event EventHandler<LicenseSessionChangedEventArgs>? LicenseSessionChanged;

    Task<IProductSession> BeginSessionAsync(ProductId productId, CancellationToken cancellationToken);

    /// <summary>The licence session of the product, when one was opened.</summary>
    bool TryGetLicenseSession(ProductId productId, [NotNullWhen(true)] out ILicenseSession? session);
}

public class CgAuthSettings
{
    public Uri? Url { get; init; }
}

/// <summary>Where the licence server is, as the licence service's settings say.</summary>
public partial interface ICgAuthInfoProvider
{
    CgAuthSettings? Settings { get; }
}
