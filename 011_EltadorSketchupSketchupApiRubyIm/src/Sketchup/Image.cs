/*
 * Exposes an image element's placement as a double 4x4 matrix, calling Ruby's transformation
 * method and converting the result on every read.
 */
using Eltador.Ruby;
using glm = GlmSharp;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class Image : DrawingElement, IImage
    {
        private static readonly RubyId IdTransformation = "transformation";

        public Image(RubyValue value) : base(value)
        {
        }

        public glm.dmat4 Transformation => Geom.Transformation.ToMat(this.Value.Funcall(IdTransformation));
    }
}
