/*
 * Picks the editing strategy for a custom object by matching its runtime type. It resolves a fresh
 * strategy from the container and stores the object in the strategy's Data before returning it.
 * Each light kind and sounds have their own strategy, external documents have none, and any other
 * type is rejected.
 */
using System;
using Eltador.Bootstrapping;
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools;

namespace Eltador.Sketchup.Plugin.DependencyInjection;

public class CustomObjectStrategyFactory : ICustomObjectStrategyFactory
{
  private readonly IServiceProvider _container;

  public CustomObjectStrategyFactory(IServiceProvider container)
  {
    _container = container;
  }

  public ICustomObjectStrategy? CreateStrategy(CustomObject data)
  {
    // A SphericalLight is handled by PointLightStrategy. A new CustomObject subclass needs its own
    // case and a strategy registration in Bootstrapper, or it reaches the default case and throws.
    switch (data)
    {
      case SpotLight spotLight:
        var spotLightStrategy = _container.Resolve<SpotLightStrategy>();
        spotLightStrategy.Data = spotLight;
        return spotLightStrategy;
      case IesLight iesLight:
        var iesLightStrategy = _container.Resolve<IesLightStrategy>();
        iesLightStrategy.Data = iesLight;
        return iesLightStrategy;
      case LinearLight linearLight:
        var linearLightStrategy = _container.Resolve<LinearLightStrategy>();
        linearLightStrategy.Data = linearLight;
        return linearLightStrategy;
      case RectangularLight rectangularLight:
        var rectangularLightStrategy = _container.Resolve<RectangularLightStrategy>();
        rectangularLightStrategy.Data = rectangularLight;
        return rectangularLightStrategy;
      case DiskLight diskLight:
        var diskLightStrategy = _container.Resolve<DiskLightStrategy>();
        diskLightStrategy.Data = diskLight;
        return diskLightStrategy;
      case SphericalLight sphericalLight:
        var pointLightStrategy = _container.Resolve<PointLightStrategy>();
        pointLightStrategy.Data = sphericalLight;
        return pointLightStrategy;        
      case Sound sound:
        var soundStrategy = _container.Resolve<SoundStrategy>();
        soundStrategy.Data = sound;
        return soundStrategy;
      // Callers must expect null here, because an external document has no editing strategy.
      case ExternalDocument:
        return null;
      // Null data also ends up here, since no type pattern matches null, so it throws
      // ArgumentOutOfRangeException rather than NullReferenceException.
      default:
        throw new ArgumentOutOfRangeException(nameof(data), data, null);
    }
  }
}
