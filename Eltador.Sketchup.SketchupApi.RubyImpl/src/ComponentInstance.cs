/*
 * Wraps a Ruby component instance and reads its name, definition, glued-to element and
 * transformation by calling the Ruby methods of the same names on the wrapped value. Each result
 * is converted to a managed type, and the transformation is exchanged as a GlmSharp dmat4 through
 * the Transformation converter in both directions.
 */
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

using global::Eltador.Ruby;
using global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using global::Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using Transformation = global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom.Transformation;

internal class ComponentInstance : DrawingElement, IComponentInstance, IGlueable
{
    private static readonly RubyId IdName = (RubyId)"name";
    private static readonly RubyId IdDefinition = (RubyId)"definition";
    private static readonly RubyId IdTransformation = (RubyId)"transformation";
    private static readonly RubyId IdGluedTo = (RubyId)"glued_to";

    internal ComponentInstance(RubyValue value) : base(value)
    {
    }

    public string Name => (string)RubyApi.rb_funcallv(Value, IdName);

    public IComponentDefinition Definition => Create<IComponentDefinition>(RubyApi.rb_funcallv(Value, IdDefinition));

    public dmat4 Transformation
    {
        get => global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom.Transformation.ToMat(RubyApi.rb_funcallv(Value, IdTransformation));

        // The setter converts the matrix to a Ruby transformation first and then assigns it
        // through the Ruby "transformation=" method.
        set => RubyApi.rb_funcallv(Value, (RubyId)"transformation=", global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom.Transformation.ToRuby(value));
    }

    public IDrawingElement GluedTo => Create<IDrawingElement>(RubyApi.rb_funcallv(Value, IdGluedTo));
}
