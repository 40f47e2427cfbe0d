/*
 * Exposes a group's name, definition, entities, transformation and glued-to element through
 * IGroup. Each is read from the Ruby object on every access and wrapped in a fresh managed object.
 */
using Eltador.Ruby;
using glm = GlmSharp;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class Group : DrawingElement, IGroup
    {
        /// <summary>
        /// Method ids are built once per type and reused on every call.
        /// </summary>
        private static readonly RubyId IdName = "name";
        private static readonly RubyId IdDefinition = "definition";
        private static readonly RubyId IdEntities = "entities";
        private static readonly RubyId IdTransformation = "transformation";
        private static readonly RubyId IdGluedTo = "glued_to";

        public Group(RubyValue value) : base(value)
        {
        }

        public string Name =>  (string)this.Value.Funcall(IdName);

        public IComponentDefinition Definition => new RubyImpl.Sketchup.ComponentDefinition(this.Value.Funcall(IdDefinition));

        public IEntities Entities => new RubyImpl.Sketchup.Entities(this.Value.Funcall(IdEntities));

        public glm.dmat4 Transformation => Geom.Transformation.ToMat(this.Value.Funcall(IdTransformation));

        public IDrawingElement GluedTo
        {
            get
            {
                var gluedTo = this.Value.Funcall(IdGluedTo);
                // A nil result means the group is glued to nothing and maps to null. Any other
                // value goes through Entity.Create, and the cast throws InvalidCastException if
                // that wrapper is not an IDrawingElement.
                return gluedTo == RubyValue.Nil ? null : (IDrawingElement)Entity.Create(gluedTo);
            }
        }
    }
}
