/*
 * Builds a rendering session for a given live viewport by resolving SketchupRenderingSession with
 * the viewport as a constructor override, while the container supplies the other dependencies.
 */
using System;
using Eltador.Sketchup.Plugin.RenderingSync;

using Eltador.Bootstrapping;

namespace Eltador.Sketchup.Plugin.DependencyInjection;

public class SketchupRenderingSessionFactory : ISketchupRenderingSessionFactory
{
  private readonly IServiceProvider _container;

  public SketchupRenderingSessionFactory(IServiceProvider container)
  {
    _container = container;
  }

  public ISketchupRenderingSession CreateRenderingSession(ISynchronizedLiveViewport liveViewport)
  {
    return _container.Resolve<SketchupRenderingSession>
    (
      DependencyOverride.Create(liveViewport)
    );
  }
}
