/*
 * The Ruby side of DefinitionsObserver: the callbacks above become the methods of the plug-in's Ruby observer
 * class, and each managed observer gets one Ruby object of it.
 */
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

using global::Eltador.Ruby;
using global::Eltador.Sketchup.SketchupApi.Sketchup;

internal static partial class DefinitionsObserver
{
    private static RubyValue GetClass(RubyValue rubyClass) => RubyCallbacks.DefineMethods(rubyClass, typeof(DefinitionsObserver));

    internal static RubyValue GetRubyValue(IDefinitionsObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(DefinitionsObserver), observer);
}
