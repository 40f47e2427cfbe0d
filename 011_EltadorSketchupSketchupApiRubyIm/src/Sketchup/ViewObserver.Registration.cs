/*
 * The Ruby side of ViewObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class ViewObserver
{
    static ViewObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(ViewObserver));
    }

    internal static RubyValue GetRubyValue(IViewObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(ViewObserver), observer);
}
