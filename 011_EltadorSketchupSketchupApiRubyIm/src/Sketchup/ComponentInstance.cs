/*
 * Wraps a Ruby component instance and exposes its name, definition, placement matrix and the
 * element it is glued to.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Ruby;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;


class ComponentInstance : DrawingElement, IComponentInstance
{
    private static readonly RubyId IdName = "name";
    private static readonly RubyId IdDefinition = "definition";
    private static readonly RubyId IdTransformation = "transformation";
    private static readonly RubyId IdGluedTo = "glued_to";

    public ComponentInstance(RubyValue value) : base(value)
    {
    }

    #region Properties

    public string Name => (string)RubyApi.rb_funcallv(Value, IdName);

    public IComponentDefinition Definition => new ComponentDefinition(RubyApi.rb_funcallv(Value, IdDefinition));

    public dmat4 Transformation
    {
        // Converted to a dmat4 on each read; the setter writes the whole matrix back at once.
        get => Geom.Transformation.ToMat(RubyApi.rb_funcallv(Value, IdTransformation));
        set => RubyApi.rb_funcallv(Value, "transformation=", Geom.Transformation.ToRuby(value));
    }

    public IDrawingElement? GluedTo
    {
        get
        {
            RubyValue value = RubyApi.rb_funcallv(Value, IdGluedTo);
            // Nil means the instance is not glued, returned as null.
            if (value == RubyValue.Nil)
                return null;
            // The wrapper comes from Entity.Create and is cast to IDrawingElement, which throws if
            // the created object is not one.
            return (IDrawingElement)Entity.Create(value);
        }
    }

    #endregion
}
