/*
 * Receives notifications about the definitions list from Ruby as unmanaged callbacks and forwards
 * them to the managed IDefinitionsObserver that Allocator associates with the Ruby observer object
 * self. Each callback returns nil to Ruby. Any managed exception is handed to
 * RubyApi.RecoverFromException so that it does not escape across the native boundary. FreeObserver
 * releases the allocator slot held for that observer.
 */
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

using global::Eltador.Ruby;
using global::Eltador.Sketchup.SketchupApi.Sketchup;
using System;
using System.Runtime.InteropServices;

internal static partial class DefinitionsObserver
{
    private static readonly RubyValue ThisClass = GetClass(RubyApi.rb_path2class("Eltador::Sketchup::DefinitionsObserver"));

    [UnmanagedCallersOnly]
    private static RubyValue OnComponentAdded(RubyValue self, RubyValue definitions,
        RubyValue definition)
    {
        try
        {
            IComponentDefinition? c = Entity.Create<IComponentDefinition>(definition);
            // A definition that Entity.Create cannot wrap is skipped, and the observer is not
            // notified.
            if (c is not null)
            {
                var observer = Allocator<IDefinitionsObserver>.Get(self);
                observer.OnComponentAdded(c);
            }

            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnComponentRemoved(RubyValue self, RubyValue definitions,
        RubyValue definition)
    {
        try
        {
            var observer = Allocator<IDefinitionsObserver>.Get(self);
            // Removal is reported with no argument, so the managed observer never receives the
            // removed definition.
            observer.OnComponentRemoved();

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
        Allocator<IDefinitionsObserver>.Free(ptr);
    }
}
