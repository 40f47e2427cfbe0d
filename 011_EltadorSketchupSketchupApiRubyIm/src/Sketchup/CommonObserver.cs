/*
 * Forwards the render-instances-updated event from Ruby to the plugin's ICommonObserver, found
 * through Allocator from the Ruby self object. Finalize frees that slot when Ruby releases the
 * object.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static class CommonObserver
{
    #region Ruby Methods

    [UnmanagedCallersOnly]
    private static RubyValue OnRenderInstancesUpdated(RubyValue self, RubyValue modelId, RubyValue pluginName,
        RubyValue definition)
    {
        try
        {
            var observer = Allocator<ICommonObserver>.Get(self);
            // The model id arrives as a Ruby integer and is wrapped in EntityId, the plugin name
            // is cast to string, and the definition is wrapped.
            observer.OnRenderInstancesUpdated(new EntityId((int)modelId), (string)pluginName,
                new ComponentDefinition(definition));
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    internal static void Finalize(nint ptr)
    {
        // Releases the observer tied to ptr; later lookups for that self will not find it.
        Allocator<ICommonObserver>.Free(ptr);
    }

    #endregion

    private static readonly RubyValue ThisClass;
}
