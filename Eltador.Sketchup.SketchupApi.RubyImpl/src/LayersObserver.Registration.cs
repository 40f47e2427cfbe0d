/*
 * The Ruby side of LayersObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class LayersObserver
{
    static LayersObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(LayersObserver));
    }

    internal static RubyValue GetRubyValue(ILayersObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(LayersObserver), observer);
}
