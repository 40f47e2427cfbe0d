/*
 * Declares getting the edit transformation of an entities host as a double-precision matrix.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public interface IEditTransformCache
    {
        dmat4 GetEditTransform(IEntitiesHost entitiesHost);
    }
}
