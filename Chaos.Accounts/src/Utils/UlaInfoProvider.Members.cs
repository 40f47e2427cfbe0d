/*
 * No settings file means no agent installed; the agent writes its port file while it runs.
 */
namespace Chaos.Accounts.Utils;

public partial class UlaInfoProvider
{
    public UlaStatus Status => Settings is null ? UlaStatus.NotInstalled
        : File.Exists(Path.Combine(_ulaDirectory, "run", "port")) ? UlaStatus.Running : UlaStatus.NotRunning;
}
