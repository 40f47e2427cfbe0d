/*
 * Receives entity-collection notifications from Ruby as unmanaged callbacks and forwards them to
 * the managed IEntitiesObserver that Allocator associates with the Ruby observer self, along with
 * a new Entities wrapper for the collection that raised them. Each callback returns nil and routes
 * any exception to RubyApi.RecoverFromException rather than letting it cross the native boundary.
 * FreeObserver releases the allocator slot held for that observer.
 */
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

using global::Eltador.Ruby;
using global::Eltador.Sketchup.SketchupApi.Sketchup;
using System;
using System.Runtime.InteropServices;

internal static partial class EntitiesObserver
{
    private static readonly RubyValue ThisClass = GetClass(RubyApi.rb_path2class("Eltador::Sketchup::EntitiesObserver"));

    [UnmanagedCallersOnly]
    private static RubyValue OnElementAdded(RubyValue self, RubyValue entities, RubyValue entity)
    {
        try
        {
            IEntity? c = Entity.Create<IEntity>(entity);
            // An added element that Create cannot wrap is skipped without notifying the observer.
            if (c is not null)
            {
                var observer = Allocator<IEntitiesObserver>.Get(self);
                observer.OnElementAdded(new Entities(entities), c);
            }

            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnElementModified(RubyValue self, RubyValue entities, RubyValue entity)
    {
        try
        {
            IEntity? c = Entity.Create<IEntity>(entity);
            if (c is not null)
            {
                var observer = Allocator<IEntitiesObserver>.Get(self);
                observer.OnElementModified(new Entities(entities), c);
            }

            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnElementRemoved(RubyValue self, RubyValue entities, RubyValue entityId)
    {
        try
        {
            var observer = Allocator<IEntitiesObserver>.Get(self);
            // A removed element arrives as an id rather than an object, so the observer gets an
            // EntityId built from the integer conversion of that value.
            observer.OnElementRemoved(new Entities(entities), new EntityId((int)entityId));

            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnEraseEntities(RubyValue self, RubyValue entities)
    {
        try
        {
            var observer = Allocator<IEntitiesObserver>.Get(self);
            // A bulk erase reports only the collection, not which entities were erased.
            observer.OnEraseEntities(new Entities(entities));

            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    internal static void FreeObserver(nint ptr)
    {
        Allocator<IEntitiesObserver>.Free(ptr);
    }
}
