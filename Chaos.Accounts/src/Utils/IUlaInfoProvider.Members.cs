/*
 * The state of the account agent as its files show it.
 */
namespace Chaos.Accounts.Utils;

public enum UlaStatus
{
    NotInstalled,
    NotRunning,
    Running,
}

public partial interface IUlaInfoProvider
{
    UlaStatus Status { get; }
}
