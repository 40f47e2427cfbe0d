/*
 * Receives animation frame-change callbacks from Ruby through a native entry point and forwards
 * them to the managed IFrameChangeObserver that Allocator links to the Ruby object passed as self.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal static class FrameChangeObserver
    {
        private static readonly RubyValue ThisClass = Allocator<IFrameChangeObserver>.CreateClass();

        [UnmanagedCallersOnly]
        private static RubyValue OnFrameChange(RubyValue self, RubyValue fromScene, RubyValue toScene, RubyValue percentDone)
        {
            try 
            {
                // The target scene is wrapped in a new Page, and percentDone uses RubyValue's
                // explicit double conversion.
                Allocator<IFrameChangeObserver>.Get(self).OnFrameChange(new Page(toScene), (double)percentDone);
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                // An exception must not escape an UnmanagedCallersOnly method, so every failure is
                // caught and the result of RubyApi.RecoverFromException is returned instead.
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        internal static void Free(IntPtr ptr)
        {
            Allocator<IFrameChangeObserver>.Free(ptr);
        }
    }
}
