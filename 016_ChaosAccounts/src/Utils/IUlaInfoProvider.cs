/*
 * Exposes the Ula settings and a port number.
 */
namespace Chaos.Accounts.Utils;

public interface IUlaInfoProvider
{
    UlaSettings Settings { get; }

    int Port { get; }
}
