/*
 * Registers the account services as singletons, each built on first resolution and then shared.
 * The info provider supplies the backend URL for the environments and, with them, the API client's
 * endpoint; that client uses the unauthenticated HTTP provider, while the authenticated one is
 * exposed only under its own key.
 */
using Autofac;
using Autofac.Features.AttributeFilters;
using Chaos.Accounts.Services;
using Chaos.Accounts.Ula;
using Chaos.Accounts.Ula.Client;
using Chaos.Accounts.Utils;
using Chaos.Diagnostics;
using Chaos.FileSystem;
using Chaos.WebServices;
using Chaos.WebServices.Endpoints;

namespace Chaos.Accounts;

public class UlaModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // A null Settings yields a null URL rather than an exception.
        builder.Register((IUlaInfoProvider provider, ILogSource logger) => new Environments(provider.Settings?.Backend.Url, logger))
               .As<IEnvironments>()
               .SingleInstance();

        builder.RegisterType<UlaTokenFactory>()
               .As<IUlaTokenFactory>()
               .SingleInstance();
        
        builder.RegisterType<UlaTokenManager>()
               .As<IUlaTokenManager>()
               .SingleInstance();

        // A lambda is needed because the HTTP provider is resolved by key and the endpoint is
        // computed.
        builder.Register(context =>
                {
                    var httpProvider = context.ResolveKeyed<IHttpProvider>(Authorization.Unauthenticated);
                    var infoProvider = context.Resolve<IUlaInfoProvider>();
                    var manager = context.Resolve<IUlaTokenManager>();
                    var endpoint = UlaWebServiceOptions.UseUlaEndpoint(context.Resolve<IEnvironments>(), infoProvider);

                    return new UlaApiClient(httpProvider, manager, endpoint);
                })
               .As<IUlaApiClient>()
               .SingleInstance();

        builder.Register((IFileSystemProvider fileSystemProvider, ILogSource logger) => new UlaInfoProvider(fileSystemProvider, logger))
               .As<IUlaInfoProvider>()
               .SingleInstance();

        //manager
        builder.RegisterType<ChaosAccountManager>()
               .As<IChaosAccountManager>()
               .SingleInstance();

        // Attribute filtering lets key-filtered constructor parameters receive keyed services;
        // callers resolve this by the Authenticated key.
        builder.RegisterType<AuthenticatedHttpProvider>()
               .Keyed<IHttpProvider>(Authorization.Authenticated)
               .WithAttributeFiltering()
               .SingleInstance();
    }
}
