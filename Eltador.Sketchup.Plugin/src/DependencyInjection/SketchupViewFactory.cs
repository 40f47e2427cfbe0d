/*
 * Creates a view object for one page of a document by resolving SketchupView with the document and
 * page passed as overrides, while the container supplies everything else.
 */
using System;
using Eltador.Bootstrapping;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.Views;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.DependencyInjection;

public class SketchupViewFactory
{
  private readonly IServiceProvider _container;

  public SketchupViewFactory(IServiceProvider container)
  {
    _container = container;
  }

  public SketchupView CreateView(SketchupDocument document, IPage page)
  {
    return _container.Resolve<SketchupView>
    (
      DependencyOverride.Create(document),
      DependencyOverride.Create(page)
    );
  }
}
