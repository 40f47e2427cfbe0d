/*
 * Exposes the Ula settings and a port number.
 */
namespace Chaos.Accounts.Utils;

public partial interface IUlaInfoProvider
{
    UlaSettings Settings { get; }

    int Port { get; }
}
