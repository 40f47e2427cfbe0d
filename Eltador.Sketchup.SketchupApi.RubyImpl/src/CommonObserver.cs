/*
 * Native callbacks for a Ruby Sketchup::CommonObserver. A render-instance update is forwarded to
 * the managed ICommonObserver found through Allocator, and FreeObserver releases that observer.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class CommonObserver
{
    static readonly RubyValue ThisClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "Sketchup"), "CommonObserver");

    [UnmanagedCallersOnly]
    static RubyValue OnRenderInstancesUpdated(RubyValue self, RubyValue modelId, RubyValue pluginName, RubyValue definition)
    {
        try
        {
            // When the definition cannot be turned into an IComponentDefinition, the observer is
            // not notified and the callback still returns Nil.
            if (Entity.Create<IComponentDefinition>(definition) is IComponentDefinition s)
            {
                var observer = Allocator<ICommonObserver>.Get(self);
                // The model id from Ruby is converted to an int to build the EntityId, and the
                // plugin name is converted to a string.
                observer.OnRenderInstancesUpdated(new EntityId((int)modelId), (string)pluginName, s);
            }
            return RubyValue.Nil;
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    static internal void FreeObserver(nint ptr)
    {
        Allocator<ICommonObserver>.Free(ptr);
    }
}
