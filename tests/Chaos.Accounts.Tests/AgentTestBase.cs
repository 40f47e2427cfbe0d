using UlaAgent;

namespace Chaos.Accounts.Tests;

/// <summary>
/// Each test gets the account-agent stand-in on a free loopback port, writing its files under a
/// temporary folder that stands for the user's local application data. Also compiled into
/// Eltador.Installer.Login.Tests.
/// </summary>
public abstract class AgentTestBase : IAsyncLifetime
{
    protected static readonly UlaAccount Account = new("0d9c4f3a-7b21-4e65-8c0f-5a1e2b3c4d5e", "jane@example.test", "Jane", "Doe");

    protected string DataDirectory { get; } = Directory.CreateTempSubdirectory("ula-agent-").FullName;

    protected UlaAgentServer Agent { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Agent = new UlaAgentServer(DataDirectory, Account);
        await Agent.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await Agent.DisposeAsync();
        Directory.Delete(DataDirectory, true);
    }
}
