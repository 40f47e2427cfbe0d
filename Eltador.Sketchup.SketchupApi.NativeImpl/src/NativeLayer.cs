/*
 * Wraps a native layer and reads its name, visibility and parent folder live from the handle on
 * each property access rather than caching them. Layer zero is recognised by comparing this handle
 * with the model's stored layer-zero handle, which GetLayerZero gets by asking the model for a
 * single layer.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeLayer : NativeEntity, ILayer {
  public readonly struct LayerRef {
    public nint Handle { get; init; }
  }

  private readonly LayerRef _handle;

  [LibraryImport("SketchUpAPI", EntryPoint = "SULayerToEntity")]
  private static partial EntityRef ToEntity(LayerRef layer);

  [LibraryImport("SketchUpAPI", EntryPoint = "SULayerGetName")]
  internal static partial SUResult GetName(LayerRef layer, [MarshalUsing(typeof(StringRefMarshaller))] ref string name);

  [LibraryImport("SketchUpAPI", EntryPoint = "SULayerGetVisibility")]
  internal static partial SUResult GetVisibility(LayerRef layer, [MarshalAs(UnmanagedType.I1)] out bool visible);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetLayers")]
  internal static partial SUResult ModelGetLayers(NativeSketchupModel.ModelRef model, long len, [Out] LayerRef[] layers,
    out long count);

  public static LayerRef GetLayerZero(NativeSketchupModel.ModelRef model) {
    // The one-element array makes the native call write only the first layer the model returns,
    // and the total count is discarded.
    LayerRef[] layers = [new()];
    ModelGetLayers(model, 1, layers, out _);
    return layers[0];
  }

  [LibraryImport("SketchUpAPI", EntryPoint = "SULayerGetParentLayerFolder")]
  internal static partial SUResult GetParentLayerFolder(LayerRef layer,
    out NativeLayerFolder.LayerFolderRef layerFolder);

  public NativeLayer(NativeSketchupModel model, LayerRef handle, IEntity? parent) : base(model, ToEntity(handle),
    parent) {
    _handle = handle;
  }

  public bool IsVisible {
    get {
      GetVisibility(_handle, out var visible);
      return visible;
    }
  }

  public bool IsLayerZero => _handle.Handle == NativeModel.LayerZero.Handle;

  public string? Name {
    get {
      string? name = null;
      // The name starts as null and is filled in through the string-reference marshaller, which is
      // passed by ref.
      GetName(_handle, ref name);
      return name;
    }
  }

  public ILayerFolder? Folder {
    get {
      GetParentLayerFolder(_handle, out var folder);
      // A zero folder handle means the layer has no parent folder, so null is returned instead of
      // a wrapper.
      if (folder.Handle == 0)
        return null;
      return new NativeLayerFolder(NativeModel, folder, null);
    }
  }
}
