/*
 * Builds material wrappers through the container. The document and the host material are passed as
 * constructor overrides, and the container supplies every other constructor parameter.
 */
using System;
using Eltador.Bootstrapping;

using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.DependencyInjection;

public class SketchupMaterialFactory : ISketchupMaterialFactory
{
  private readonly IServiceProvider _container;

  public SketchupMaterialFactory(IServiceProvider container)
  {
    _container = container;
  }

  public SketchupMaterial CreateMaterial(SketchupDocument currentDocument, IMaterial material)
  {
    return _container.Resolve<SketchupMaterial>(
      DependencyOverride.Create(currentDocument),
      DependencyOverride.Create(material)
    );
  }

  /// <summary>
  /// Library materials take only the host material, with no document override.
  /// </summary>
  public SketchupLibraryMaterial CreateLibraryMaterial(IMaterial material)
  {
    return _container.Resolve<SketchupLibraryMaterial>(
      DependencyOverride.Create(material)
    );
  }
}
