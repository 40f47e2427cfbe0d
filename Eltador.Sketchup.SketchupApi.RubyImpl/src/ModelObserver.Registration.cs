/*
 * The Ruby side of ModelObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class ModelObserver
{
    static ModelObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(ModelObserver));
    }

    internal static RubyValue GetRubyValue(IModelObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(ModelObserver), observer);
}
