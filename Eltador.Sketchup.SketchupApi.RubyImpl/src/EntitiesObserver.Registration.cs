/*
 * The Ruby side of EntitiesObserver: the callbacks above become the methods of the plug-in's Ruby observer
 * class, and each managed observer gets one Ruby object of it.
 */
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

using global::Eltador.Ruby;
using global::Eltador.Sketchup.SketchupApi.Sketchup;

internal static partial class EntitiesObserver
{
    private static RubyValue GetClass(RubyValue rubyClass) => RubyCallbacks.DefineMethods(rubyClass, typeof(EntitiesObserver));

    internal static RubyValue GetRubyValue(IEntitiesObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(EntitiesObserver), observer);
}
