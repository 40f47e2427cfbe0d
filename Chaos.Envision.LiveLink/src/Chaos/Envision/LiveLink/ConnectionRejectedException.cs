/*
 * Signals that the server or its user refused the connection handshake.
 */
namespace Chaos.Envision.LiveLink
{
    public class ConnectionRejectedException : Exception
    {
        public ConnectionRejectedException(string message) : base(message) {}
    }
}
