/*
 * Presents a group by delegating to the component instance that the group handle converts to. The
 * same group handle is converted twice: once to a drawing element for the base class and once to a
 * component instance held in a private wrapper that answers the name, definition, transformation
 * and glue queries.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeGroup : NativeDrawingElement, IGroup {
  private readonly NativeComponentInstance _instance;

  public NativeGroup(NativeSketchupModel model, GroupRef handle, IEntities host) : base(model,
    ToDrawingElement(handle), host) {
    _instance = new NativeComponentInstance(model, ToComponentInstance(handle), host);
  }

  [LibraryImport("SketchUpAPI", EntryPoint = "SUGroupToDrawingElement")]
  private static partial DrawingElementRef ToDrawingElement(GroupRef group);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUGroupToComponentInstance")]
  private static partial NativeComponentInstance.ComponentInstanceRef ToComponentInstance(GroupRef group);

  public readonly struct GroupRef {
    public nint Handle { get; init; }
  }

  public string? Name => _instance.Name;
  public IComponentDefinition Definition => _instance.Definition;
  /// <summary>
  /// The group's contents come from its definition, which is cast to the entities-host interface; a
  /// definition that does not implement it makes this throw InvalidCastException.
  /// </summary>
  public IEntities Entities => ((IEntitiesHost)_instance.Definition).Entities;
  public dmat4 Transformation => _instance.Transformation;
  public IDrawingElement GluedTo => _instance.GluedTo;
}
