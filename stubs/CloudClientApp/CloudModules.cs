// Stand-ins for the modules of the cloud libraries (Chaos's, outside this build) that the product's
// integration module registers. The cloud client's module registers the app stand-in of this folder
// with the web-standalone service it uploads to; nothing in this build resolves a service of the
// collaboration or integration libraries, so their modules register nothing.
using Autofac;
using Chaos.CloudClient.Adapter.Client;
using Chaos.CloudClient.StandIn;
using Eltador.Endpoints;
using Eltador.WebStandalone;

namespace Chaos.CloudClient
{
    public class CloudClientModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => new CloudClientApp(WebStandaloneWebServiceOptions.UseWebStandaloneEndpoint(c.Resolve<IWebServiceEndpoints>()).Uri))
                .AsSelf().As<ISceneUploadApiClientFactory>().SingleInstance();
        }
    }
}

namespace Chaos.CloudCollaboration
{
    public class CloudCollaborationModule : Module
    {
    }
}

namespace Chaos.CloudIntegration
{
    public class CloudIntegrationModule : Module
    {
    }
}
