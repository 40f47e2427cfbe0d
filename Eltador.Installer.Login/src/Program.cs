/*
 * Command-line entry point that builds the container from both modules. With no arguments it runs
 * a login. With the single argument -get-active-ula-account it writes the active account's email
 * to standard output with no trailing newline. Exit code 0 means success and 1 means failure or
 * unrecognised arguments.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Chaos.Accounts;
using Chaos.Accounts.Services;

namespace Eltador.Installer.Login;

public static class Program
{
	private static async Task<int> Main(string[] args)
	{
		var builder = new ContainerBuilder();
		builder.RegisterModule<InstallerLoginModule>();
		builder.RegisterModule<UlaModule>();

		var container = builder.Build();
		if (args.Length == 0)
		{
			try
			{
				var manager = container.Resolve<IChaosAccountManager>();
				await manager.LoginAsync();
				return 0;
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Error logging in Chaos account: {ex.Message}");
				return 1;
			}
		}

		if (args.Length == 1 && args[0] == "-get-active-ula-account")
		{
			try
			{
				var apiClient = container.Resolve<Chaos.Accounts.Ula.Client.IUlaApiClient>();
				var account = await apiClient.GetActiveAccountAsync();
				Console.Write(account.AccountDetails!.Email);
				return 0;
			}
			catch
			{
				// Errors print nothing on this path, so callers learn of failure only from the
				// exit code.
				return 1;
			}
		}

		return 1;
	}
}
