/*
 * The Ruby side of RenderingOptionsObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class RenderingOptionsObserver
{
    static RenderingOptionsObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(RenderingOptionsObserver));
    }

    internal static RubyValue GetRubyValue(IRenderingOptionsObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(RenderingOptionsObserver), observer);
}
