/*
 * The Ruby side of AppObserver: a subclass of the host's observer class whose methods are the callbacks
 * above, and one Ruby object of it per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class AppObserver
{
    private static RubyValue? _callbackClass;

    internal static RubyValue GetRubyValue(IAppObserver observer) =>
        RubyCallbacks.Wrap(_callbackClass ??= RubyCallbacks.DefineClass(typeof(AppObserver), ThisClass), typeof(AppObserver), observer);
}
