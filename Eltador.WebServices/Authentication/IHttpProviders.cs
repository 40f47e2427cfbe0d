using Eltador.Network;

namespace Eltador.Authentication;

/// <summary>
/// Two ways to send: with the signed-in user's bearer token, and without.
/// </summary>
public interface IHttpProviders
{
    IHttpProvider Authorized { get; }

    IHttpProvider Unauthorized { get; }
}
