/*
 * Passes rendering-options change notifications from the host to the managed
 * IRenderingOptionsObserver stored behind self, turning any exception into a Ruby result. Free
 * releases that observer's Allocator entry.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class RenderingOptionsObserver
{
    //
    // callbacks
    //

    [UnmanagedCallersOnly]
    private static RubyValue OnRenderingOptionsChanged(RubyValue self, RubyValue renderingOptions, RubyValue type)
    {
        try
        {
            var renderingOptionsImpl = Entity.Create<IRenderingOptions>(renderingOptions);
            // The type argument is not passed on, and a null wrapper is handed over as is.
            Allocator<IRenderingOptionsObserver>.Get(self).OnRenderingOptionsChanged(renderingOptionsImpl!);
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }
    
    //
    // classes etc.
    //
    
    private static readonly RubyValue ThisClass;

    [UnmanagedCallersOnly]
    internal static void Free(nint ptr) => Allocator<IRenderingOptionsObserver>.Free(ptr);
}
