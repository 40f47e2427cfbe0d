/*
 * Wraps a picked input point. Queries such as position, face, edge and tooltip are read from Ruby
 * on each access, while Pick, Clear, CopyFrom and Initialize act on the underlying Ruby object in
 * place.
 */
using Eltador.Ruby;
using glm = GlmSharp;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    public class InputPoint : RubyInstance, IInputPoint
    {
        public InputPoint(RubyValue value) : base(value)
        {
        }

        public bool NeedsDisplay => (bool)this.Value.Funcall("display?");

        /// <summary>
        /// The result of Entity.Create is cast to IEdge, so a wrapper that is not an IEdge throws
        /// InvalidCastException; Face works the same way with IFace.
        /// </summary>
        public IEdge Edge => (IEdge)Entity.Create(this.Value.Funcall("edge"));

        public IFace Face => (IFace)Entity.Create(this.Value.Funcall("face"));

        public glm.dvec3 Position => Point3D.ToDvec(this.Value.Funcall("position"));

        public string ToolTip => (string)this.Value.Funcall("tooltip");

        public glm.dmat4 Transformation => Geom.Transformation.ToMat(this.Value.Funcall("transformation"));

        public bool IsValid => (bool)this.Value.Funcall("valid?");

        public IEntity Vertex => Entity.Create(this.Value.Funcall("vertex"));

        public void Clear()
        {
            this.Value.Funcall("clear");
        }

        public void CopyFrom(IInputPoint source)
        {
            // The source must implement IRubyInstance, or the cast throws; its Ruby value is what
            // copy! receives.
            this.Value.Funcall("copy!", ((IRubyInstance)source).Value);
        }

        public int DegreesOfFreedom()
        {
            return (int)this.Value.Funcall("degrees_of_freedom");
        }

        public int Depth()
        {
            return (int)this.Value.Funcall("depth");
        }

        public void Draw(IView view)
        {
            this.Value.Funcall("draw", ((IRubyInstance)view).Value);
        }

        /// <summary>
        /// With no other point, Ruby's pick gets three arguments. When another point is given, its
        /// Ruby value is passed as a fourth, so it must then be an IRubyInstance.
        /// </summary>
        public bool Pick(IView view, int x, int y, IInputPoint other)
        {
            return other == null
                ? (bool)this.Value.Funcall("pick", ((IRubyInstance)view).Value, x, y)
                : (bool)this.Value.Funcall("pick", ((IRubyInstance)view).Value, x, y, ((IRubyInstance)other).Value);
        }

        /// <summary>
        /// Calls initialize again on the existing Ruby object, passing the point converted by
        /// Point3D.ToRuby.
        /// </summary>
        public void Initialize(glm.dvec3 point)
        {
            this.Value.Funcall("initialize", Point3D.ToRuby(point));
        }
    }
}
