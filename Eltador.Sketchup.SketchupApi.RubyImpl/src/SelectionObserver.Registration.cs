/*
 * The Ruby side of SelectionObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class SelectionObserver
{
    static SelectionObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(SelectionObserver));
    }

    internal static RubyValue GetRubyValue(ISelectionObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(SelectionObserver), observer);
}
