/*
 * Stand-in for the local account agent, run by hand:
 *   [--port N] [--data-dir DIR] [--email E]
 * serves until Ctrl+C on 127.0.0.1 (port 0, the default, picks a free one) and writes its port and
 * config files under DIR/Chaos/UnifiedLogin, DIR being the user's local application data folder
 * (where the accounts code looks) unless given; the port file goes when it stops. Nobody is signed
 * in until a login.
 */
using System.Globalization;
using UlaAgent;

var options = new Dictionary<string, string>();
for (var i = 0; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];

var account = new UlaAccount("6f1c2a9e-4b7d-4c1e-9a53-2d8e7f0b1c44", options.GetValueOrDefault("email") ?? "user@example.test", "Test", "User");
await using var agent = new UlaAgentServer(
    options.GetValueOrDefault("data-dir") ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
    account,
    int.Parse(options.GetValueOrDefault("port") ?? "0", CultureInfo.InvariantCulture));
await agent.StartAsync();
Console.WriteLine($"Account agent stand-in listening on http://127.0.0.1:{agent.Port}/ for {account.Email}");
await agent.WaitForShutdownAsync();
