/*
 * Declares reading an external-document string stored on a component definition, which may be
 * null.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public interface ISerializedExternalDocumentAttributesSerializer
    {
        string? ReadFrom(IComponentDefinition definition);
    }
}
