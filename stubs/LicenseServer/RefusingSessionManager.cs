// Stand-in for the licence server and the licence service that talks to it (outside, not rebuilt):
// it always refuses. Every session it opens ends terminated with NoValidLicense; there is no way to
// get a valid one.
using Eltador.License;
using Eltador.License.Services;

namespace Eltador.LicenseServer.StandIn;

public class RefusingSessionManager : IChaosSessionManager, ICgAuthInfoProvider
{
    public event EventHandler<ProductSessionChangedEventArgs>? ProductSessionChanged;

    public CgAuthSettings? Settings => null;

    public Task<IProductSession> BeginSessionAsync(ProductId productId, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var session = new RefusedSession(productId);
        ProductSessionChanged?.Invoke(this, new(session, ProductSessionState.Engaged, ProductSessionChangeReason.None));
        return Task.FromResult<IProductSession>(session);
    }

    private sealed class RefusedSession(ProductId productId) : IProductSession
    {
        public ProductId ProductId { get; } = productId;
        public ProductSessionState State => ProductSessionState.Terminated;
        public ChaosLicenseError Error => ChaosLicenseError.NoValidLicense;
        public ProductLicense? License => null;
        public void Dispose() { }
    }
}
