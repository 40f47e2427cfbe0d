/*
 * Forwards active-tool-change notifications from Ruby to the managed IToolsObserver held by
 * Allocator for the receiver, and releases it through Free when the Ruby object is freed.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class ToolsObserver
{
    static readonly RubyValue ThisClass;

    /**
     * call-seq:
     *   on_active_tool_changed(tools, tool_name, tool_id)
     *
     * @param [Eltador::Sketchup::Tools] tools
     * @param [String] tool_name
     * @param [Integer] tool_id
     *
     * @return [void]
     */
    [UnmanagedCallersOnly]
    static RubyValue OnActiveToolChanged(RubyValue self, RubyValue tools, RubyValue toolName, RubyValue toolId)
    {
        try
        {
            var impl = Allocator<IToolsObserver>.Get(self);
            // The tools argument is not used, and the id is passed before the name, which is the
            // reverse of the Ruby argument order.
            impl.OnActiveToolChanged(
                (int)toolId,
                (string)toolName
            );
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /// <summary>
    /// Releases the managed observer attached to the Ruby object at ptr.
    /// </summary>
    [UnmanagedCallersOnly]
    internal static void Free(nint ptr)
    {
        Allocator<IToolsObserver>.Free(ptr);
    }
}
