/*
 * Receives tool callbacks from Ruby through unmanaged entry points and forwards each one to the
 * managed ITool that Allocator<ITool> holds for the Ruby receiver. Each callback looks up the
 * implementation from self, wraps the Ruby view argument in a new View, casts integer arguments to
 * managed ints or enums, and returns nil. Every exception is caught and handed to
 * RubyApi.RecoverFromException, whose result is returned in place of nil, so nothing propagates
 * into the native caller. Free releases the managed implementation when Ruby frees the object,
 * after which Get must not be used for that receiver.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

public static partial class Tool
{
    static readonly RubyValue ThisClass;

    /// <summary>
    /// Class whose new builds the bounding box that GetExtents returns; it must hold the bounding
    /// box class before GetExtents runs.
    /// </summary>
    static readonly RubyValue BboxClass;

    /**
     * call-seq:
     *   activate()
     *
     * @return [void]
     */
    [UnmanagedCallersOnly]
    static RubyValue Activate(RubyValue self)
    {
        // The whole body is inside try because an exception escaping an UnmanagedCallersOnly
        // method would terminate the process instead of reaching Ruby.
        try
        {
            // Resolves the managed tool attached to this Ruby object; if it fails, the failure is
            // handled by the catch like any other exception.
            var impl = Allocator<ITool>.Get(self);
            impl.Activate();
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   deactivate(view)
    *
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue Deactivate(RubyValue self, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            // A fresh View wrapper is made for every callback, so the tool cannot rely on
            // receiving the same IView instance across calls.
            impl.Deactivate((IView)new View(view));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   suspend(view)
    *
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue Suspend(RubyValue self, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            impl.Suspend((IView)new View(view));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   resume(view)
    *
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue Resume(RubyValue self, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            impl.Resume((IView)new View(view));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   get_extents()
    *
    * @return [Eltador::Sketchup::BoundingBox]
    */
    [UnmanagedCallersOnly]
    static RubyValue GetExtents(RubyValue self)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            // The empty box is created before GetExtents is called, so a null result still returns
            // an empty bounding box rather than nil.
            var result = RubyApi.rb_funcallv(BboxClass, new RubyId("new"));
            var bbox = impl.GetExtents();
            // Adding both corners makes the box enclose them; corners (0,0,0) and (1,2,3) give a
            // box spanning exactly those points.
            if (bbox != null)
            {
                RubyApi.rb_funcallv(result, new RubyId("add"), Point3D.ToRuby(bbox.Item1));
                RubyApi.rb_funcallv(result, new RubyId("add"), Point3D.ToRuby(bbox.Item2));
            }
            return result;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   draw(view)
    *
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue Draw(RubyValue self, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            impl.Draw((IView)new View(view));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   on_cancel(reason, view)
    *
    * @param [Integer] reason
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue OnCancel(RubyValue self, RubyValue reason, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            // The integer reason is cast without a range check, so a value with no CancelReason
            // member reaches the tool as an unnamed enum value.
            impl.OnCancel((CancelReason)(int)reason, (IView)new View(view));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   on_l_button_down(flags, x, y, view)
    *
    * @param [Integer] flags
    * @param [Integer] x
    * @param [Integer] y
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue OnLButtonDown(RubyValue self, RubyValue flags, RubyValue x, RubyValue y, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            // Only InvalidOperationException is absorbed here; every other exception falls through
            // to the outer catch and RecoverFromException.
            try
            {
                impl.OnLeftButtonDown((int)flags, (int)x, (int)y, (IView)new View(view));
            }
            catch (InvalidOperationException)
            {
                //It seems there is a SketchUp bug that occurs for example when entering a component to create
                //a line in context, generating the following message:
                //Error: #<RuntimeError: InputPoint::pick failed>
                //The user is therefore forced to abort the command because with such an exception
                //any other interaction with the SketchUp interface is not possible.
                //Since the exception occurs in a callback an unhandled exception must be thrown.
                //UnhandledExceptions are intercepted in RubyApi and a message is output in the ruby console.
                //Exceptions of the type InvalidOperationException are ignored (this exception is thrown only
                //in the above mentioned case)
            }
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   on_key_down(key, repeat, flags, view)
    *
    * @param [Integer] key
    * @param [Integer] repeat
    * @param [Integer] flags
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue OnKeyDown(RubyValue self, RubyValue key, RubyValue repeat, RubyValue flags, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            // The key code is cast straight to Keys, and repeat and flags stay raw integers for
            // the tool to interpret.
            impl.OnKeyDown(
                (Keys)(int)key,
                (int)repeat,
                (int)flags,
                (IView)new View(view)
            );
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   on_key_up(key, repeat, flags, view)
    *
    * @param [Integer] key
    * @param [Integer] repeat
    * @param [Integer] flags
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue OnKeyUp(RubyValue self, RubyValue key, RubyValue repeat, RubyValue flags, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            impl.OnKeyUp(
                (Keys)(int)key,
                (int)repeat,
                (int)flags,
                (IView)new View(view)
            );
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /**
    * call-seq:
    *   onMouseMove(flags, x, y, view)
    *
    * @param [Integer] flags
    * @param [Integer] x
    * @param [Integer] y
    * @param [Eltador::Sketchup::View] view
    *
    * @return [void]
    */
    [UnmanagedCallersOnly]
    static RubyValue OnMouseMove(RubyValue self, RubyValue flags, RubyValue x, RubyValue y, RubyValue view)
    {
        try
        {
            var impl = Allocator<ITool>.Get(self);
            // Coordinates arrive as Ruby integers and are passed on unchanged as viewport pixel
            // positions.
            impl.OnMouseMove((int)flags, (int)x, (int)y, (IView)new View(view));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /// <summary>
    /// Called natively with the pointer of the Ruby object being freed; it releases the ITool that
    /// Allocator holds for it.
    /// </summary>
    [UnmanagedCallersOnly]
    internal static void Free(nint ptr)
    {
        Allocator<ITool>.Free(ptr);
    }
}
