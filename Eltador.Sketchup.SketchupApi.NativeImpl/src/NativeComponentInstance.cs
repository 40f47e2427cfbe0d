/*
 * Wraps a placed component instance handle as a read-only IComponentInstance, exposing its name,
 * its definition and its placement transform. Like the definition wrapper, it converts its own
 * handle to a drawing-element handle for the base class and keeps the original for
 * instance-specific calls, so material, layer and visibility come from the base. Every property
 * read makes a fresh native call and, for Definition, builds a new wrapper object.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeComponentInstance
    : NativeDrawingElement,
        IComponentInstance,
        IGlueable
{
    private readonly ComponentInstanceRef _handle;

    public readonly record struct ComponentInstanceRef(nint Handle);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUComponentInstanceToDrawingElement")]
    private static partial DrawingElementRef ToDrawingElement(ComponentInstanceRef instance);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUComponentInstanceGetName")]
    private static partial SUResult GetName(
        ComponentInstanceRef instance,
        [MarshalUsing(typeof(StringRefMarshaller))] ref string name
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUComponentInstanceGetTransform")]
    private static partial SUResult GetTransform(
        ComponentInstanceRef instance,
        out SUTransformation transform
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUComponentInstanceGetDefinition")]
    private static partial SUResult GetDefinition(
        ComponentInstanceRef instance,
        out NativeComponentDefinition.ComponentDefinitionRef component
    );

    /// <summary>
    /// The host is the entities collection the instance was found in; NativeEntities.ToArray passes
    /// itself here, which lets IsTopLevel check whether that collection belongs to a model.
    /// </summary>
    public NativeComponentInstance(
        NativeSketchupModel model,
        ComponentInstanceRef handle,
        IEntities host
    )
        : base(model, ToDrawingElement(handle), host)
    {
        _handle = handle;
    }

    public string Name
    {
        get
        {
            string? name = null;
            GetName(_handle, ref name);
            return name!;
        }
        set => throw new NotSupportedException();
    }

    public IComponentDefinition Definition
    {
        get
        {
            // Each read returns a new NativeComponentDefinition, so two instances of one
            // definition give separate wrapper objects for it.
            GetDefinition(_handle, out NativeComponentDefinition.ComponentDefinitionRef handle);
            return new NativeComponentDefinition(NativeModel, handle);
        }
    }

    public GlmSharp.dmat4 Transformation
    {
        get
        {
            // The native transformation struct is turned into a GlmSharp double 4x4 matrix by
            // NativeTransformation.ToGlm.
            GetTransform(_handle, out SUTransformation transform);
            return NativeTransformation.ToGlm(transform);
        }
        set => throw new NotSupportedException();
    }

    public IDrawingElement? GluedTo => throw new NotSupportedException();
}
