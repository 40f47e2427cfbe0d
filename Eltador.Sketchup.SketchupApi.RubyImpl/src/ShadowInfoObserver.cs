/*
 * Passes host shadow-setting notifications, together with their change type, to the managed
 * IShadowInfoObserver stored behind self. Exceptions are turned into a Ruby result, and Free
 * releases the Allocator entry.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class ShadowInfoObserver
{
    //
    // callbacks
    //
    
    [UnmanagedCallersOnly]
    private static RubyValue OnShadowInfoChanged(RubyValue self, RubyValue shadowInfo, RubyValue type)
    {
        try
        {
            var shadowInfoImpl = Entity.Create<IShadowInfo>(shadowInfo);
            // The Ruby integer is cast straight to ShadowInfoChangeType, so a value without a
            // named member arrives unchanged.
            Allocator<IShadowInfoObserver>.Get(self).OnShadowInfoChanged(shadowInfoImpl!, (ShadowInfoChangeType)(int)type);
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
    internal static void Free(nint ptr) => Allocator<IShadowInfoObserver>.Free(ptr);
}
