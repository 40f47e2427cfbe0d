/*
 * Declares writing common material data back onto a host material.
 */
using Eltador.Cad.Materials;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials
{
    public interface ISketchupMaterialUpdater
    {
        void UpdateMaterial(IMaterial material, Material data);
    }
}
