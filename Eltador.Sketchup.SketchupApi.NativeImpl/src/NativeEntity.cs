/*
 * Base for managed wrappers that hold a native entity handle. The constructor reads the entity's
 * numeric ID and persistent ID once, through the native calls, and caches them with the owning
 * model and the parent, so later reads of these values make no native call. Attribute dictionaries
 * are wrapped anew from the stored handle on each access.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public abstract partial class NativeEntity : IEntity {
  public readonly struct EntityRef {
    public nint Handle { get; init; }
  }

  private readonly EntityRef _handle;
  protected NativeSketchupModel NativeModel { get; }

  protected NativeEntity(NativeSketchupModel model, EntityRef handle, IEntity parent) {
    NativeModel = model;
    _handle = handle;
    Parent = parent;
    GetId(handle, out var entityId);
    Id = new EntityId(entityId);
    GetPersistentId(handle, out var persistentId);
    // The 64-bit persistent ID is kept as its decimal string, so 4711 becomes "4711".
    PersistentId = persistentId.ToString();
  }

  [LibraryImport("SketchUpAPI", EntryPoint = "SUEntityGetID")]
  internal static partial SUResult GetId(EntityRef entity, out int entityId);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUEntityGetPersistentID")]
  internal static partial SUResult GetPersistentId(EntityRef entity, out long persistentId);

  public EntityId Id { get; }
  public string PersistentId { get; }
  public IModel Model => NativeModel;
  public bool IsDeleted => false;

  public IAttributeDictionaries AttributeDictionaries => new NativeAttributeDictionariesOfEntity(NativeModel,
    _handle, this);

  public IAttributeDictionary AttributeDictionary(string name, bool create = false) {
    // Only lookup of an existing dictionary is supported: create=true throws before any native
    // call is made.
    if (create)
      throw new NotSupportedException();
    return AttributeDictionaries[name]!;
  }

  public IEntity Parent { get; }

  public void AddObserver(IEntityObserver observer) {
  }

  public void RemoveObserver(IEntityObserver observer) {
  }
}
