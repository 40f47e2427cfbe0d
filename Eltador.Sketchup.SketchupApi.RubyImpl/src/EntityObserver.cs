/*
 * Takes entity change and erase callbacks from Ruby and forwards them to the managed
 * IEntityObserver that Allocator finds for the Ruby receiver. Free releases that link. Each
 * callback returns nil, and any managed exception goes to RubyApi.RecoverFromException so it does
 * not escape into native code.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class EntityObserver {
    private static readonly RubyValue ThisClass;
   
    [UnmanagedCallersOnly]
    private static RubyValue OnChangeEntity(RubyValue self, RubyValue entity) {
        try {
            // A change notification is dropped when Create returns null for the entity, which
            // happens for deleted entities and model objects.
            IEntity entityObject = Entity.Create<IEntity>(entity);
            if (entityObject != null) {
                Allocator<IEntityObserver>.Get(self).OnChangeEntity(entityObject);
            }
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }
    
    [UnmanagedCallersOnly]
    private static RubyValue OnEraseEntity(RubyValue self, RubyValue entity) {
        try {
            IEntityObserver observer = Allocator<IEntityObserver>.Get(self);
            // Unlike the change callback, this forwards even when Create returns null, so
            // OnEraseEntity may receive null for an entity the host reports as deleted.
            IEntity entityObject = Entity.Create<IEntity>(entity);
            observer.OnEraseEntity(entityObject);
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }
    
    [UnmanagedCallersOnly]
    internal static void Free(IntPtr ptr) => Allocator<IEntityObserver>.Free(ptr);
}
