/*
 * The Ruby side of ToolsObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class ToolsObserver
{
    static ToolsObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(ToolsObserver));
    }

    internal static RubyValue GetRubyValue(IToolsObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(ToolsObserver), observer);
}
