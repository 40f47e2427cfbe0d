// Stand-in for the licence library's module (outside, not rebuilt): it registers the refusing
// licence service of this folder for the session manager and the two info providers.
using Autofac;
using Eltador.LicenseServer.StandIn;

namespace Eltador.License;

public class ChaosLicenseModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<RefusingSessionManager>().As<Services.IChaosSessionManager>().As<Services.ICgAuthInfoProvider>()
            .As<Utils.ILicenseServerInfoProvider>().SingleInstance();
    }
}
