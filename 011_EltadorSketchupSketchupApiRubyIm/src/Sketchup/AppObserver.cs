/*
 * Receives application events from Ruby and forwards them to the plugin's IAppObserver. Each
 * callback maps the Ruby self object to its observer through Allocator, wraps the model where
 * needed, and returns Nil. Exceptions are turned into Ruby results by RecoverFromException.
 * Finalize releases the allocator slot when Ruby frees the object, so Get must not be called for
 * self after that.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static class AppObserver
{
    #region Ruby Methods

    [UnmanagedCallersOnly]
    private static RubyValue OnActivateModel(RubyValue self, RubyValue model)
    {
        try
        {
            var observer = Allocator<IAppObserver>.Get(self);
            // The model is wrapped as given, with no Nil check.
            observer.OnActivateModel(new Model(model));
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnNewModel(RubyValue self, RubyValue model)
    {
        try
        {
            var observer = Allocator<IAppObserver>.Get(self);
            // A Nil model reaches the observer as null rather than as a wrapper around Nil.
            observer.OnNewModel(model == RubyValue.Nil ? null : new Model(model));
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnOpenModel(RubyValue self, RubyValue model)
    {
        try
        {
            var observer = Allocator<IAppObserver>.Get(self);
            observer.OnOpenModel(model == RubyValue.Nil ? null : new Model(model));
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnQuit(RubyValue self)
    {
        try
        {
            var observer = Allocator<IAppObserver>.Get(self);
            observer.OnQuit();
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue ExpectsStartupModelNotifications(RubyValue self)
    {
        // Always true, so the observer also receives model notifications at startup.
        return RubyValue.True;
    }

    [UnmanagedCallersOnly]
    internal static void Finalize(nint ptr)
    {
        // Frees the observer tied to ptr; after this, callbacks for that self can no longer find
        // it.
        Allocator<IAppObserver>.Free(ptr);
    }

    #endregion

    private static readonly RubyValue ThisClass;
}
