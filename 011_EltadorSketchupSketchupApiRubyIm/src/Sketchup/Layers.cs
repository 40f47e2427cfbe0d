/*
 * Wraps the layer collection. It adds or removes managed layer observers through their Ruby
 * counterparts and lists every layer by index.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class Layers : Entity, ILayers
    {
        private static readonly RubyId IdAt = "at";

        public Layers(RubyValue value) : base(value)
        {
        }

        public void AddObserver(ILayersObserver observer)
        {
            // LayersObserver.GetRubyValue supplies the Ruby object that stands for the managed
            // observer; remove_observer gets its value from the same call.
            this.Value.Funcall("add_observer", LayersObserver.GetRubyValue(observer));
        }

        public void RemoveObserver(ILayersObserver observer)
        {
            this.Value.Funcall("remove_observer", LayersObserver.GetRubyValue(observer));
        }

        public ILayer[] GetAllLayers()
        {
            // Reads the length once, then fetches each layer with at(i); a count of 0 gives an
            // empty array.
            var count = (int)Value.Funcall("length");

            var result = new RubyValue[count];
            for (var i = 0; i < count; ++i)
                result[i] = Value.Funcall(IdAt, i);

            return System.Array.ConvertAll<RubyValue, ILayer>(result, (value) => new RubyImpl.Sketchup.Layer(value));
        }
    }
}
