using System.Net;

namespace Eltador.Integration.Utils;

public static class EndPointUtils
{
    /// <summary>True for "localhost", a loopback address or the any-address (0.0.0.0, ::).</summary>
    public static bool IsLoopbackOrAny(string host)
    {
        if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        // Stripping the brackets lets "[::1]", as written in URLs, parse; any other host name
        // fails to parse and gives false.
        return IPAddress.TryParse(host.Trim('[', ']'), out var address)
            && (IPAddress.IsLoopback(address) || address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any));
    }
}
