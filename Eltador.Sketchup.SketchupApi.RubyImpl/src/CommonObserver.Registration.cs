/*
 * The Ruby side of CommonObserver: a subclass of the host's observer class whose methods are the callbacks
 * above, and one Ruby object of it per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class CommonObserver
{
    private static RubyValue? _callbackClass;

    internal static RubyValue GetRubyValue(ICommonObserver observer) =>
        RubyCallbacks.Wrap(_callbackClass ??= RubyCallbacks.DefineClass(typeof(CommonObserver), ThisClass), typeof(CommonObserver), observer);
}
