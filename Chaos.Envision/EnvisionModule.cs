/*
 * The live link's part of the product: the link to the viewer and the starter that answers the
 * CAD's live-link request through it, started when the container is built.
 */
using Autofac;
using Chaos.Envision.LiveLink;

namespace Chaos.Envision;

public class EnvisionModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
#pragma warning disable CA1416 // the integration registers this module on Windows only; the link runs on every system
        builder.RegisterModule<EnvisionLiveLinkModule>();
#pragma warning restore CA1416
        builder.RegisterType<EnvisionLiveLinkStarter>().AsSelf().As<IStartable>().SingleInstance();
    }
}
