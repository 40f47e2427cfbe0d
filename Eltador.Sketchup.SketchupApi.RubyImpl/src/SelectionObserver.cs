/*
 * Routes the host's selection notifications to the managed ISelectionObserver stored behind self.
 * Every callback builds a fresh Selection wrapper around the incoming Ruby selection, so wrappers
 * are never reused between calls, and added or removed entities are wrapped with Entity.Create.
 * Each callback returns nil, and any exception is converted by RecoverFromException instead of
 * escaping to native code. Free releases the observer's entry in Allocator.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class SelectionObserver
{
    //
    // callbacks
    //
    
    [UnmanagedCallersOnly]
    private static RubyValue OnSelectionAdded(RubyValue self, RubyValue selection, RubyValue entity)
    {
        try
        {
            var entityImpl = Entity.Create<IEntity>(entity);
            // The entity wrapper can be null when Entity.Create cannot wrap the value; it is
            // passed on unchecked.
            Allocator<ISelectionObserver>.Get(self).OnSelectionAdded(new Selection(selection), entityImpl!);
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnSelectionBulkChange(RubyValue self, RubyValue selection)
    {
        try
        {
            // Bulk changes carry no entity, so the observer gets only the selection to query.
            Allocator<ISelectionObserver>.Get(self).OnSelectionBulkChange(new Selection(selection));
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnSelectionCleared(RubyValue self, RubyValue selection)
    {
        try
        {
            Allocator<ISelectionObserver>.Get(self).OnSelectionCleared(new Selection(selection));
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnSelectionRemoved(RubyValue self, RubyValue selection, RubyValue entity)
    {
        try
        {
            var entityImpl = Entity.Create<IEntity>(entity);
            Allocator<ISelectionObserver>.Get(self).OnSelectionRemoved(new Selection(selection), entityImpl!);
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
    internal static void Free(nint ptr) => Allocator<ISelectionObserver>.Free(ptr);
}
