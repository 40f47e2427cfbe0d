/*
 * Exposes a component instance as IComponentInstance. Every property read calls the Ruby object
 * again, turning its transformation into a double 4x4 matrix and wrapping its definition in a new
 * ComponentDefinition, so nothing is cached between reads.
 */
using Eltador.Ruby;
using glm = GlmSharp;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class ComponentInstance : DrawingElement, IComponentInstance
    {
        private static readonly RubyId IdTransformation = "transformation";
        private static readonly RubyId IdDefinition = "definition";

        public ComponentInstance(RubyValue value) : base(value)
        {
        }

        public glm.dmat4 Transformation => Geom.Transformation.ToMat(this.Value.Funcall(IdTransformation));

        public IComponentDefinition Definition => new RubyImpl.Sketchup.ComponentDefinition(this.Value.Funcall(IdDefinition));
    }
}
