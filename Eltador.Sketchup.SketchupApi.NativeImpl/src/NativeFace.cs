/*
 * Wraps a native face. The constructor converts the face handle to its drawing-element form for
 * the base class and keeps the original face handle for face-only calls such as the back material
 * and the mesh.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeFace : NativeDrawingElement, IFace {
  public readonly struct FaceRef {
    public nint Handle { get; init; }
  }

  private readonly FaceRef _handle;

  [LibraryImport("SketchUpAPI", EntryPoint = "SUFaceToDrawingElement")]
  private static partial DrawingElementRef ToDrawingElement(FaceRef face);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUFaceGetBackMaterial")]
  internal static partial SUResult GetBackMaterial(FaceRef face, out NativeMaterial.MaterialRef material);

  public NativeFace(NativeSketchupModel model, FaceRef handle, IEntities host) : base(model, ToDrawingElement(handle),
    host) {
    _handle = handle;
  }

  public IMaterial? BackMaterial {
    get {
      GetBackMaterial(_handle, out var handle);
      // A zero handle means the face has no back material, so null is returned; otherwise a new
      // material wrapper is built on every read.
      return handle.Handle == 0 ? null : new NativeMaterial(NativeModel, handle, null);
    }
  }

  public IPolygonMesh? Mesh(PolygonMeshFlags flags) {
    return NativeMesh.CreateNativeMesh(_handle);
  }

  public IFace[] AdjacentFaces() {
    return [];
  }

  public dvec3 Normal => throw new NotSupportedException();
}
