/*
 * Base class for drawable elements, answering visibility, layer and material queries from a
 * drawing-element handle and converting that handle to an entity handle for the NativeEntity base.
 * Derived wrappers pass in a handle already converted from their own type, together with the
 * collection that holds them, which is what IsTopLevel inspects.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public abstract partial class NativeDrawingElement : NativeEntity, IDrawingElement
{
    private readonly DrawingElementRef _handle;

    public readonly record struct DrawingElementRef(nint Handle);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUDrawingElementToEntity")]
    private static partial EntityRef ToEntity(DrawingElementRef elem);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUDrawingElementGetMaterial")]
    private static partial SUResult GetMaterial(
        DrawingElementRef elem,
        out NativeMaterial.MaterialRef material
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUDrawingElementGetLayer")]
    private static partial SUResult GetLayer(DrawingElementRef elem, out NativeLayer.LayerRef layer);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUDrawingElementGetHidden")]
    private static partial SUResult GetHidden(
        DrawingElementRef elem,
        [MarshalAs(UnmanagedType.I1)] out bool hideFlag
    );

    protected NativeDrawingElement(
        NativeSketchupModel model,
        DrawingElementRef handle,
        IEntities? host
    )
        : base(model, ToEntity(handle), null)
    {
        _handle = handle;
        Host = host;
    }

    public bool IsVisible
    {
        get
        {
            // Visibility here reflects only the element's own hidden flag; nothing in this getter
            // looks at the layer.
            GetHidden(_handle, out bool hide);
            return !hide;
        }
    }

    /// <summary>
    /// True only when the holding collection's Parent is a model; a face in a definition's entities
    /// has that definition as Parent and reads false, and a definition has no host, so it also
    /// reads false.
    /// </summary>
    public bool IsTopLevel => Host?.Parent is IModel;

    public ILayer? Layer
    {
        get
        {
            GetLayer(_handle, out NativeLayer.LayerRef layer);
            // A zero handle means no layer is assigned and maps to null rather than to a wrapper
            // around an empty ref; Material below follows the same rule.
            return layer.Handle == 0 ? null : new NativeLayer(NativeModel, layer, null);
        }
    }

    public IMaterial? Material
    {
        get
        {
            GetMaterial(_handle, out NativeMaterial.MaterialRef material);
            return material.Handle == 0 ? null : new NativeMaterial(this.NativeModel, material, null);
        }
    }

    public Tuple<dvec3, dvec3> Bounds => throw new NotSupportedException();

    public IEntities? Host { get; }
}
