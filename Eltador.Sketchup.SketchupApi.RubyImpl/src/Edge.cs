/*
 * Wraps a Ruby edge and lists its adjacent faces by wrapping each item of the Ruby "faces" array
 * and dropping any that Create returns as null.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using global::Eltador.Ruby;
using global::Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Edge : DrawingElement, IEdge
{
    internal Edge(RubyValue value) : base(value)
    {
    }

    public IFace?[] AdjacentFaces()
    {
        return ((RubyValue[])RubyApi.rb_funcallv(this.Value, (RubyId)"faces"))
            .Select(Entity.Create<IFace>)
            .Where(x => x != null).ToArray()!;
    }
}
