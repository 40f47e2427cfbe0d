/*
 * Registers the live link with Autofac as one shared IEnvisionLiveLink instance for all resolvers.
 */
using Autofac;
using System.Runtime.Versioning;

namespace Chaos.Envision.LiveLink
{
    [SupportedOSPlatform("windows")]
    public class EnvisionLiveLinkModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<EnvisionLiveLink>().As<IEnvisionLiveLink>().SingleInstance();
        }
    }
}
