/*
 * Wraps a native component definition handle as a read-only IComponentDefinition, reading its
 * name, behavior and contained entities through SketchUp C API calls each time a property is read.
 * The constructor converts the definition handle to a drawing-element handle so the base class can
 * answer material, layer and visibility queries for the same object. A static helper lists every
 * definition in a model by asking for the count first and then filling an array of that size.
 * Setters, instance lookup and saving throw NotSupportedException.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeComponentDefinition : NativeDrawingElement, IComponentDefinition
{
    /// <summary>
    /// Kept alongside the base class's drawing-element handle because the definition-specific calls
    /// below take this type rather than the converted one.
    /// </summary>
    private readonly ComponentDefinitionRef _handle;

    public readonly record struct ComponentDefinitionRef(nint Handle);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUComponentDefinitionToDrawingElement")]
    private static partial DrawingElementRef ToDrawingElement(ComponentDefinitionRef compDef);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUComponentDefinitionGetName")]
    private static partial SUResult GetName(
        ComponentDefinitionRef compDef,
        [MarshalUsing(typeof(StringRefMarshaller))] ref string name
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUComponentDefinitionGetEntities")]
    private static partial SUResult GetEntities(
        ComponentDefinitionRef compDef,
        out NativeEntities.EntitiesRef entities
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUComponentDefinitionGetBehavior")]
    private static partial SUResult GetBehavior(
        ComponentDefinitionRef compDef,
        out SUComponentBehavior behavior
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetNumComponentDefinitions")]
    private static partial SUResult ModelGetNumComponentDefinitions(
        NativeSketchupModel.ModelRef model,
        out long count
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetComponentDefinitions")]
    private static partial SUResult ModelGetComponentDefinitions(
        NativeSketchupModel.ModelRef model,
        long len,
        [Out] ComponentDefinitionRef[] definitions,
        out long count
    );

    /// <summary>
    /// The host passed to the base is null, so for a definition Host stays null and IsTopLevel is
    /// false.
    /// </summary>
    public NativeComponentDefinition(NativeSketchupModel model, ComponentDefinitionRef handle)
        : base(model, ToDrawingElement(handle), null)
    {
        _handle = handle;
    }

    public string Name
    {
        get
        {
            // The native call fills this through the marshaller, and the value read back is
            // returned as is.
            string? name = null;
            GetName(_handle, ref name);
            return name!;
        }
        set => throw new NotSupportedException();
    }

    public string? Path => null;

    public IEntities Entities
    {
        get
        {
            // The definition itself becomes the Parent of the returned collection, so elements
            // inside it see this definition as their host's parent; a new wrapper is built on
            // every read.
            GetEntities(_handle, out NativeEntities.EntitiesRef handle);
            return new NativeEntities(NativeModel, handle, this);
        }
    }

    public IBehavior Behavior
    {
        get
        {
            GetBehavior(_handle, out SUComponentBehavior behavior);
            return new NativeBehavior(behavior);
        }
    }

    public IComponentInstance[] GetInstances()
    {
        throw new NotSupportedException();
    }

    public void SaveAs(string filePath)
    {
        throw new NotSupportedException();
    }

    public static ComponentDefinitionRef[] GetComponentDefinitions(
        NativeSketchupModel.ModelRef model
    )
    {
        // Two-step read: the count sizes the array, then the same count is passed as its capacity
        // so the fill writes at most that many refs; a model with 0 definitions yields an empty
        // array.
        ModelGetNumComponentDefinitions(model, out long count);
        ComponentDefinitionRef[] defs = new ComponentDefinitionRef[count];
        ModelGetComponentDefinitions(model, count, defs, out long retrieved);
        return defs;
    }
}
