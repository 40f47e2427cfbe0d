using Autofac;
using Eltador.Accounts;
using Eltador.Accounts.Core.Authentication.Assertions;
using Eltador.Accounts.Services;
using Eltador.Authentication;
using Eltador.Core;
using Eltador.Endpoints;
using Eltador.FileSystem;
using Eltador.Http;
using Eltador.Network;

namespace Eltador.Installer.Login;

/// <summary>
/// Supplies the logging, file system, endpoint and HTTP services the login helper needs; every
/// registration is a single shared instance for the process.
/// </summary>
public class InstallerLoginModule : Module
{
	protected override void Load(ContainerBuilder builder)
	{
		builder.RegisterType<EmptyLogger>().As<ILogger>().SingleInstance();
		builder.RegisterType<NativeFileSystemProvider>().As<IFileSystemProvider>().SingleInstance();
		builder.RegisterType<WebServicesEndpoints>().As<IWebServiceEndpoints>().SingleInstance();
		// Registered by lambda because the constructor argument is passed explicitly as null
		// rather than resolved from the container.
		builder.Register(_ => new HttpProvider(null)).As<IHttpProvider>().SingleInstance();
		builder.RegisterType<HttpProviders>().As<IHttpProviders>().SingleInstance();
	}
}
