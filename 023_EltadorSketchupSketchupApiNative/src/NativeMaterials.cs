/*
 * Lists the open model's materials in two steps: it asks the C API for the count, then fills an
 * array of that size with material handles. Each handle is wrapped in a new NativeMaterial with no
 * parent. The native model handle drives the calls, and the model wrapper is given to each
 * material created. Adding materials and observers is unsupported, and there is no current
 * material.
 */
using System;
using System.Runtime.InteropServices;

using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeMaterials : IMaterials
{
    private readonly NativeSketchupModel _model;

    private readonly NativeSketchupModel.ModelRef _modelHandle;

#pragma warning disable SYSLIB1054

    [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetNumMaterials")]
    private static partial SUResult ModelGetNumMaterials(NativeSketchupModel.ModelRef model, out long count);

    /// <summary>
    /// [Out] makes the marshaller copy the handles written by native code back into the managed
    /// array.
    /// </summary>
    [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetMaterials")]
    private static partial SUResult ModelGetMaterials(NativeSketchupModel.ModelRef model, long len, [Out] NativeMaterial.MaterialRef[] materials, out long count);

#pragma warning restore SYSLIB1054

    public NativeMaterials(NativeSketchupModel model, NativeSketchupModel.ModelRef modelHandle)
    {
        _model = model;
        _modelHandle = modelHandle;
    }

    public IMaterial[] GetAllMaterials()
    {
        // The count comes first so the handle array can be sized exactly; a model with no
        // materials yields an empty array.
        ModelGetNumMaterials(_modelHandle, out var count);
        var refs = new NativeMaterial.MaterialRef[count];
        ModelGetMaterials(_modelHandle, count, refs, out var len);
        // Builds new wrappers on every call, so repeated calls return distinct objects.
        return Array.ConvertAll<NativeMaterial.MaterialRef, IMaterial>(refs, x => new NativeMaterial(_model, x, null));
    }

    public IMaterial Add(string name)
    {
        throw new NotSupportedException();
    }

    public void AddObserver(IMaterialsObserver observer)
    {
        throw new NotSupportedException();
    }

    public void RemoveObserver(IMaterialsObserver observer)
    {
        throw new NotSupportedException();
    }

    public IMaterial Current
    {
        // Always null; assignments are ignored rather than rejected.
        get => null;
        set { }
    }
}
