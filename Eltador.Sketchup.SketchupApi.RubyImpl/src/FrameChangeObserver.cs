/*
 * Takes scene-transition callbacks from Ruby and forwards them to the managed IFrameChangeObserver
 * found through Allocator. Free releases that link.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class FrameChangeObserver {
    private static readonly RubyValue ThisClass;
    
    [UnmanagedCallersOnly]
    private static RubyValue OnFrameChange(RubyValue self, RubyValue fromScene, RubyValue toScene, RubyValue percentDone) {
        try {
            // fromScene is ignored. Only the target scene is passed on, and nothing is passed when
            // it is null or deleted.
            IPage page = Entity.Create<IPage>(toScene);
            if (page != null) {
                // percentDone is converted from its Ruby value to double before it is forwarded.
                Allocator<IFrameChangeObserver>.Get(self).OnFrameChange(page, (double)percentDone);
            }
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    internal static void Free(IntPtr ptr) => Allocator<IFrameChangeObserver>.Free(ptr);
}
