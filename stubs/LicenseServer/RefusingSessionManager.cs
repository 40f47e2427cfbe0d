// Stand-in for the licence server and the licence service that talks to it (outside, not rebuilt):
// it always refuses. Every session it opens ends terminated with NoValidLicense; there is no way to
// get a valid one.
using System.Diagnostics.CodeAnalysis;
using Eltador.License;
using Eltador.License.Services;
using Eltador.License.Utils;

namespace Eltador.LicenseServer.StandIn;

public class RefusingSessionManager : IChaosSessionManager, ICgAuthInfoProvider, ILicenseServerInfoProvider
{
    private readonly Dictionary<ProductId, RefusedSession> _sessions = new();

    public event EventHandler<ProductSessionChangedEventArgs>? ProductSessionChanged;

    public event EventHandler<LicenseSessionChangedEventArgs>? LicenseSessionChanged;

    public CgAuthSettings? Settings => null;

    /// <summary>The service answers, with refusals.</summary>
    public CgAuthStatus Status => CgAuthStatus.Running;

    public Task<CgAuthStatus> GetStatusAsync() => Task.FromResult(Status);

    LicenseServerSettings? ILicenseServerInfoProvider.Settings => null;

    public Task EnsureInitializedAsync() => Task.CompletedTask;

    public Task<IProductSession> BeginSessionAsync(ProductId productId, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var session = new RefusedSession(productId);
        lock (_sessions)
        {
            _sessions[productId] = session;
        }
        ProductSessionChanged?.Invoke(this, new(session, ProductSessionState.Engaged, ProductSessionChangeReason.None));
        LicenseSessionChanged?.Invoke(this, new(session));
        return Task.FromResult<IProductSession>(session);
    }

    public bool TryGetLicenseSession(ProductId productId, [NotNullWhen(true)] out ILicenseSession? session)
    {
        lock (_sessions)
        {
            session = _sessions.GetValueOrDefault(productId);
        }
        return session is not null;
    }

    private sealed class RefusedSession(ProductId productId) : IProductSession, ILicenseSession
    {
        public ProductId ProductId { get; } = productId;
        public ProductSessionState State => ProductSessionState.Terminated;
        public ChaosLicenseError Error => ChaosLicenseError.NoValidLicense;
        public ProductLicense? License => null;
        public void Dispose() { }
    }
}
