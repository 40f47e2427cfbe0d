/*
 * Routes the host's rendering-options change notifications to a managed IRenderingOptionsObserver
 * and releases that observer when the host frees it. The callback finds the managed observer
 * behind the Ruby receiver through Allocator, wraps the options object and returns nil to Ruby.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

/// <summary>
///     Encapsulate the interaction between Ruby and C# when dealing with <see cref="IRenderingOptionsObserver" />.
/// </summary>
/// <remarks>
///     Mode by using the static constructor <see cref="ThisClass" />.<br />
/// </remarks>
internal static class RenderingOptionsObserver {
    /// <summary>The <see cref="RubyValue" /> representation of this class which has all needed meta information.</summary>
    private static readonly RubyValue ThisClass;
    [UnmanagedCallersOnly]
    private static RubyValue OnRenderingOptionsChanged(RubyValue self, RubyValue renderingOptions, RubyValue type) {
        try {
            // Only the wrapped options reach the observer; the type argument is not passed on.
            Allocator<IRenderingOptionsObserver>.Get(self)
                .OnRenderingOptionsChanged(new RenderingOptions(renderingOptions));
            return RubyValue.Nil;
        }
        catch (Exception e) {
            // An exception that leaves an UnmanagedCallersOnly method ends the process, so every
            // failure is handed to RecoverFromException.
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    internal static void FreeObserver(nint ptr) {
        // Receives the raw pointer the host releases and hands it to Allocator.Free for this
        // observer type.
        Allocator<IRenderingOptionsObserver>.Free(ptr);
    }
}
