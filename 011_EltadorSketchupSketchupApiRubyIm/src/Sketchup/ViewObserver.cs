/*
 * Forwards view-change notifications from Ruby to the managed IViewObserver that Allocator holds
 * for the receiver, and releases that observer through Free when the Ruby object is freed.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class ViewObserver
{
    static readonly RubyValue ThisClass;

    /**
     * call-seq:
     *   on_view_changed(view)
     *
     * @param [Eltador::Sketchup::View] view
     *
     * @return [void]
     */
    [UnmanagedCallersOnly]
    static RubyValue OnViewChanged(RubyValue self, RubyValue view)
    {
        try
        {
            var impl = Allocator<IViewObserver>.Get(self);
            // The changed view arrives as a Ruby object and is wrapped in a new View before the
            // observer gets it.
            impl.OnViewChanged((IView)new View(view));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    internal static void Free(nint ptr)
    {
        Allocator<IViewObserver>.Free(ptr);
    }
}
