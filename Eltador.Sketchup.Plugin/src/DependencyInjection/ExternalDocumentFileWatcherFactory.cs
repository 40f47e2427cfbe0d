/*
 * Creates a watcher for one component definition by resolving it from the container and calling
 * Initialize with that definition before returning it, so callers receive a watcher already bound
 * to its definition.
 */
using System;
using Eltador.Bootstrapping;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.DependencyInjection;

public class ExternalDocumentFileWatcherFactory : IExternalDocumentFileWatcherFactory
{
  private readonly IServiceProvider _container;

  public ExternalDocumentFileWatcherFactory(IServiceProvider container)
  {
    _container = container;
  }

  public IExternalDocumentFileWatcher CreateExternalDocumentFileObserver(IComponentDefinition definition)
  {
    var watcher = _container.Resolve<ExternalDocumentFileWatcher>();
    watcher.Initialize(definition);

    return watcher;
  }
}
