/*
 * Wraps a host group as a drawing element. Each access reads the group's name, definition,
 * contained entities, transformation (converted to a dmat4) and the element it is glued to.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;
using GlmSharp;

internal class Group : DrawingElement, IGroup {
    internal Group(RubyValue value) : base(value) {
    }

    public string Name => (string)RubyApi.rb_funcallv(Value, IdName);

    public IComponentDefinition Definition => Entity.Create<IComponentDefinition>(RubyApi.rb_funcallv(Value, IdDefinition));

    /// <summary>
    /// Wraps the entities collection with new Entities instead of Create, so no nil or deleted
    /// check is made on it.
    /// </summary>
    public IEntities Entities => new Entities(RubyApi.rb_funcallv(Value, IdEntities));

    public dmat4 Transformation => Geom.Transformation.ToMat(RubyApi.rb_funcallv(Value, IdTransformation));

    /// <summary>
    /// Returns null when the group is not glued or the target is deleted, because Create maps nil
    /// and deleted values to null.
    /// </summary>
    public IDrawingElement GluedTo => Entity.Create<IDrawingElement>(RubyApi.rb_funcallv(Value, IdGluedTo));

    private static readonly RubyId IdName = "name";
    private static readonly RubyId IdDefinition = "definition";
    private static readonly RubyId IdEntities = "entities";
    private static readonly RubyId IdTransformation = "transformation";
    private static readonly RubyId IdGluedTo = "glued_to";
}
