/*
 * The Ruby side of PagesObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class PagesObserver
{
    static PagesObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(PagesObserver));
    }

    internal static RubyValue GetRubyValue(IPagesObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(PagesObserver), observer);
}
