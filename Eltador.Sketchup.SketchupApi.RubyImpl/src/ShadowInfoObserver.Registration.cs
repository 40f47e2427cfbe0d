/*
 * The Ruby side of ShadowInfoObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class ShadowInfoObserver
{
    static ShadowInfoObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(ShadowInfoObserver));
    }

    internal static RubyValue GetRubyValue(IShadowInfoObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(ShadowInfoObserver), observer);
}
