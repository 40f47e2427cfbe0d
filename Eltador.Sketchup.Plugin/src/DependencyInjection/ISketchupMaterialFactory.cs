/*
 * Wraps host materials, either as a document material for an optional current document or as a
 * library material.
 */
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.DependencyInjection
{
    public interface ISketchupMaterialFactory
    {
        SketchupMaterial CreateMaterial(SketchupDocument? currentDocument, IMaterial material);
        SketchupLibraryMaterial CreateLibraryMaterial(IMaterial material);
    }
}
