/*
 * Declares rewriting a component definition so that it reflects a given external document.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects
{
    public interface ICustomObjectSerializer
    {
        void RewriteExternalDocumentDefinition(IComponentDefinition definition, ExternalDocument document);
    }
}
