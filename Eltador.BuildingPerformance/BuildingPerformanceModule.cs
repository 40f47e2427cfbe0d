using Autofac;

namespace Eltador.BuildingPerformance;

/// <summary>The building-performance services of this assembly: the per-document storage.</summary>
public class BuildingPerformanceModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<BuildingPerformanceStorage>().As<IBuildingPerformanceStorage>().SingleInstance();
    }
}
