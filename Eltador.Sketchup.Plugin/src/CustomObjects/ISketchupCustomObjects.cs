/*
 * Extends the common custom-object service with a test of whether a component definition stands
 * for an external document.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects
{
    public interface ISketchupCustomObjects : ICadCustomObjects
    {
        bool IsExternalDocument(IComponentDefinition definition);
    }
}
