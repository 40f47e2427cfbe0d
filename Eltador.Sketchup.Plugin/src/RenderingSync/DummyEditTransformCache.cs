/*
 * Edit-transform source that always returns the identity matrix, whatever host is passed.
 */
using GlmSharp;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class DummyEditTransformCache : IEditTransformCache
{
    public dmat4 GetEditTransform(IEntitiesHost entitiesHost)
    {
        return dmat4.Identity;
    }
}
