/*
 * The Ruby side of Tool: a class whose methods are the tool callbacks, one Ruby object of it per
 * managed tool, and the left-button-up callback the host sends when a click ends.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

public static partial class Tool
{
    static Tool()
    {
        BboxClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "Geom"), "BoundingBox");
        ThisClass = RubyCallbacks.DefineClass(typeof(Tool));
    }

    internal static RubyValue GetRubyValue(ITool tool) => RubyCallbacks.Wrap(ThisClass, typeof(Tool), tool);

    /**
    * call-seq:
    *   onLButtonUp(flags, x, y, view)
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue OnLButtonUp(RubyValue self, RubyValue flags, RubyValue x, RubyValue y, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            impl.OnLeftButtonUp((int)flags, (int)x, (int)y, (IView)new View(view));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }
}
