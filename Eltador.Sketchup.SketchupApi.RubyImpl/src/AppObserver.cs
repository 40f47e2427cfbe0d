/*
 * Native callbacks for a Ruby Sketchup::AppObserver. Each callback maps the Ruby self to its
 * managed IAppObserver through Allocator<IAppObserver>.Get and forwards the event, wrapping Ruby
 * models in Model objects. When Ruby frees the observer, FreeObserver releases the managed object
 * through Allocator.Free, so Get is only valid before that point. Every forwarding callback
 * returns Nil. An exception is passed to RubyApi.RecoverFromException instead of crossing into
 * native code.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class AppObserver
{
    static readonly RubyValue ThisClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "Sketchup"), "AppObserver");

    #region Observer callback functions
    [UnmanagedCallersOnly]
    static RubyValue OnActivateModel(RubyValue self, RubyValue model)
    {
        try
        {
            var observer = Allocator<IAppObserver>.Get(self);
            // Unlike the new-model and open-model callbacks, this one never checks for Nil, so a
            // Model is always built from whatever value arrives.
            observer.OnActivateModel(new Model(model));
            return RubyValue.Nil;
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    static RubyValue OnNewModel(RubyValue self, RubyValue model)
    {
        try
        {
            var observer = Allocator<IAppObserver>.Get(self);
            // A Nil model reaches the observer as null, so IAppObserver implementations must
            // accept a missing model here and in OnOpenModel.
            observer.OnNewModel(model == RubyValue.Nil ? null : new Model(model));
            return RubyValue.Nil;
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    static RubyValue OnOpenModel(RubyValue self, RubyValue model)
    {
        try
        {
            var observer = Allocator<IAppObserver>.Get(self);
            observer.OnOpenModel(model == RubyValue.Nil ? null : new Model(model));
            return RubyValue.Nil;
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    #endregion // Observer callback functions
    [UnmanagedCallersOnly]
    static RubyValue OnQuit(RubyValue self)
    {
        try
        {
            var observer = Allocator<IAppObserver>.Get(self);
            observer.OnQuit();
            return RubyValue.Nil;
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    static RubyValue ExpectsStartupModelNotifications(RubyValue self)
    {
        // Always returns True and reaches no managed observer, so the observer is always asked to
        // receive the model events raised at startup.
        return RubyValue.True;
    }

    [UnmanagedCallersOnly]
    internal static void FreeObserver(nint ptr) => Allocator<IAppObserver>.Free(ptr);
}
