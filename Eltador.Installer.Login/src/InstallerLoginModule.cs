/*
 * Registers, as Autofac singletons, the services a login run needs: a logger that writes nothing,
 * the native file system, web service endpoints, HTTP providers and a delegate that returns the
 * current access token. The Chaos-namespace services after it mirror those for the accounts
 * library.
 */
using Autofac;
using Chaos.Accounts.Services;
using Chaos.Diagnostics;
using Chaos.Utils;
using Eltador.Authentication;
using Eltador.Core;
using Eltador.Core.Logging;
using Eltador.Endpoints;
using Eltador.FileSystem;
using Eltador.Http;
using Eltador.Network;

namespace Eltador.Installer.Login;

public class InstallerLoginModule : Module
{
	protected override void Load(ContainerBuilder builder)
	{
		builder.RegisterType<EmptyLogger>().As<ILogger>().SingleInstance();
		builder.RegisterType<NativeFileSystemProvider>().As<IFileSystemProvider>().SingleInstance();
		builder.RegisterType<WebServicesEndpoints>().As<IWebServiceEndpoints>().SingleInstance();
		// Built by a lambda so the HttpProvider constructor gets an explicit null instead of an
		// argument resolved from the container.
		builder.Register(_ => new HttpProvider(null)).As<IHttpProvider>().SingleInstance();
		builder.RegisterType<HttpProviders>().As<IHttpProviders>().SingleInstance();
		// HttpProviders sends the signed-in account's token.
		builder.Register<Func<CancellationToken, Task<string?>>>(context =>
		{
			// Resolved when the delegate is built, so every call of the delegate uses this same
			// manager.
			var accountManager = context.Resolve<IChaosAccountManager>();
			return async cancellationToken =>
			{
				// Waiting for initialization first means the token read below is not taken from a
				// manager that is still loading.
				await accountManager.EnsureInitializedAsync(cancellationToken).ConfigureAwait(false);
				return accountManager.AccessToken;
			};
		}).SingleInstance();

		// The accounts library (016) takes the Chaos framework's services: an empty log as above,
		// the file system, timers and the HTTP provider without credentials.
		builder.RegisterType<EmptyLogSource>().As<ILogSource>().SingleInstance();
		builder.RegisterType<Chaos.FileSystem.NativeFileSystemProvider>().As<Chaos.FileSystem.IFileSystemProvider>().SingleInstance();
		builder.RegisterType<NativeTimerFactory>().As<ITimerFactory>().SingleInstance();
		// Keyed by Authorization.No, so only consumers that ask for that key receive this
		// provider.
		builder.RegisterType<Chaos.WebServices.HttpProvider>().Keyed<Chaos.WebServices.IHttpProvider>(Chaos.WebServices.Authorization.No).SingleInstance();
	}
}
