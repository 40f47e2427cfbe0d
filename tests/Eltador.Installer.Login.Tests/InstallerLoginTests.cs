/*
 * Starts the login program in a child process under dotnet and checks the exit code and standard
 * output for each argument form. The child's home and data directories point at the test's data
 * directory, so it finds the agent's files there. No argument signs in, -get-active-ula-account
 * prints the signed-in email, and anything else fails.
 */
using System.Diagnostics;
using Chaos.Accounts.Tests;

namespace Eltador.Installer.Login.Tests;

/// <summary>
/// Runs the login program as the installer does, in its own process, with its local application
/// data in the temporary folder where the account-agent stand-in writes its port and config files.
/// </summary>
public sealed class InstallerLoginTests : AgentTestBase
{
    [Fact]
    public async Task SignInReturnsZeroAndTheAgentThenHasAnActiveAccount()
    {
        Assert.Equal((0, ""), await RunAsync());
        Assert.True(Agent.IsSignedIn);
    }

    [Fact]
    public async Task GetActiveUlaAccountWritesTheEmailWithoutNewline()
    {
        Agent.SignIn();

        // Exact equality with the output shows that no newline follows the email.
        Assert.Equal((0, Account.Email), await RunAsync("-get-active-ula-account"));
    }

    [Fact]
    public async Task GetActiveUlaAccountWithNobodySignedInReturnsOneSilently()
    {
        Assert.Equal((1, ""), await RunAsync("-get-active-ula-account"));
    }

    [Fact]
    public async Task SignInWithoutAgentReturnsOneWithTheError()
    {
        await Agent.DisposeAsync();

        var (exitCode, output) = await RunAsync();

        Assert.Equal(1, exitCode);
        Assert.StartsWith("Error logging in Chaos account: ", output);
    }

    [Fact]
    public async Task OtherArgumentsReturnOne()
    {
        Agent.SignIn();

        // An extra argument fails with exit code 1 even with an account signed in.
        Assert.Equal((1, ""), await RunAsync("-get-active-ula-account", "-verbose"));
    }

    private async Task<(int ExitCode, string Output)> RunAsync(params string[] args)
    {
        var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Eltador.Installer.Login.dll"));
        foreach (var arg in args)
            startInfo.ArgumentList.Add(arg);
        // Setting both HOME and XDG_DATA_HOME points the child's local application data at
        // DataDirectory.
        startInfo.Environment["HOME"] = DataDirectory;
        startInfo.Environment["XDG_DATA_HOME"] = DataDirectory;

        using var process = Process.Start(startInfo)!;
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        // Output is read to the end before waiting for exit, so a full pipe cannot block the
        // child; the 60-second token cancels either wait.
        var output = await process.StandardOutput.ReadToEndAsync(timeout.Token);
        await process.WaitForExitAsync(timeout.Token);
        return (process.ExitCode, output);
    }
}
