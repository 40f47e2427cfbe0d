/*
 * The Ruby side of FrameChangeObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class FrameChangeObserver
{
    static FrameChangeObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(FrameChangeObserver));
    }

    internal static RubyValue GetRubyValue(IFrameChangeObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(FrameChangeObserver), observer);
}
