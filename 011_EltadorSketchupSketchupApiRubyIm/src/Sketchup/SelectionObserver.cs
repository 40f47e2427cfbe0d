/*
 * Receives the host's selection notifications (added, removed, cleared and bulk change) and
 * forwards each to the managed ISelectionObserver behind the Ruby receiver. Every callback looks
 * up the observer with Allocator, wraps the raw selection and entity values in fresh managed
 * objects and returns nil. Failures never leave the method; they go to RecoverFromException
 * instead.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

/// <summary>
///     Encapsulate the interaction between Ruby and C# when dealing with <see cref="ISelectionObserver" />.
/// </summary>
/// <remarks>
///     Mode by using the static constructor <see cref="ThisClass" />.<br />
/// </remarks>
internal static class SelectionObserver {
    /// <summary>The <see cref="RubyValue" /> representation of this class which has all needed meta information.</summary>
    private static readonly RubyValue ThisClass;
    [UnmanagedCallersOnly]
    private static RubyValue OnSelectionAdded(RubyValue self, RubyValue selection, RubyValue entity) {
        try {
            // New Selection and Entity wrappers are built on every notification, so the observer
            // receives new managed objects each time, not cached ones.
            Allocator<ISelectionObserver>.Get(self).OnSelectionAdded(new Selection(selection), Entity.Create(entity));
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnSelectionBulkChange(RubyValue self, RubyValue selection) {
        try {
            // A bulk change carries only the selection and no single entity, so the observer must
            // read it again to learn what changed.
            Allocator<ISelectionObserver>.Get(self).OnSelectionBulkChange(new Selection(selection));
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnSelectionCleared(RubyValue self, RubyValue selection) {
        try {
            // Gets the same one-argument form as a bulk change.
            Allocator<ISelectionObserver>.Get(self).OnSelectionCleared(new Selection(selection));
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnSelectionRemoved(RubyValue self, RubyValue selection, RubyValue entity) {
        try {
            // Mirrors OnSelectionAdded, but for an entity that has left the selection.
            Allocator<ISelectionObserver>.Get(self).OnSelectionRemoved(new Selection(selection),
                Entity.Create(entity));
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    internal static void FreeObserver(nint ptr) {
        // The host calls this with the pointer it is releasing, and Allocator.Free drops the
        // managed ISelectionObserver stored under that pointer.
        Allocator<ISelectionObserver>.Free(ptr);
    }
}
