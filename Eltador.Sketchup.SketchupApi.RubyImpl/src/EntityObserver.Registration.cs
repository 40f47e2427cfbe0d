/*
 * The Ruby side of EntityObserver: a class whose methods are the callbacks above, and one Ruby object of it
 * per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class EntityObserver
{
    static EntityObserver()
    {
        ThisClass = RubyCallbacks.DefineClass(typeof(EntityObserver));
    }

    internal static RubyValue GetRubyValue(IEntityObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(EntityObserver), observer);
}
