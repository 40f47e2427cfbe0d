/*
 * Receives the host's material events through native callbacks that the Ruby runtime invokes, with
 * the Ruby observer object passed as self. Each callback gets the managed IMaterialsObserver that
 * Allocator holds for self, wraps the Ruby material with Material.CreateMaterial and forwards it
 * to the matching observer method. Every callback returns nil to Ruby, and Free hands a native
 * pointer back to the allocator.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Ruby;
using System;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

#pragma warning disable CA1822 // Mark members as static
internal static class MaterialsObserver
{
    private static readonly RubyValue ThisClass;

    [UnmanagedCallersOnly]
    private static RubyValue OnMaterialAdd(RubyValue self, RubyValue materials, RubyValue material)
    {
        try
        {
            var observer = Allocator<IMaterialsObserver>.Get(self);
            var mat = Material.CreateMaterial(material);
            // A deleted material is dropped here, so the observer gets no add event for it; change
            // does the same, while remove, undo/redo and set-current forward the material
            // unchecked.
            if (!mat.IsDeleted)
            {
                observer.OnMaterialAdd(mat);
            }

            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            // An exception must not leave an UnmanagedCallersOnly method, so each callback catches
            // everything and returns whatever RecoverFromException produces instead of nil.
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnMaterialChange(RubyValue self, RubyValue materials, RubyValue material)
    {
        try
        {
            var observer = Allocator<IMaterialsObserver>.Get(self);
            var mat = Material.CreateMaterial(material);
            if (!mat.IsDeleted)
            {
                observer.OnMaterialChange(mat);
            }

            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnMaterialRemove(RubyValue self, RubyValue materials, RubyValue material)
    {
        try
        {
            Allocator<IMaterialsObserver>.Get(self)
                .OnMaterialRemove(Material.CreateMaterial(material));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnMaterialUndoRedo(RubyValue self, RubyValue materials, RubyValue material)
    {
        try
        {
            Allocator<IMaterialsObserver>.Get(self)
                .OnMaterialUndoRedo(Material.CreateMaterial(material));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnMaterialSetCurrent(RubyValue self, RubyValue materials, RubyValue material)
    {
        try
        {
            Allocator<IMaterialsObserver>.Get(self)
                .OnMaterialSetCurrent(Material.CreateMaterial(material));
            return RubyValue.Nil;
        }
        catch (Exception e)
        {
            return RubyApi.RecoverFromException(e);
        }
    }

    /// <summary>
    /// Called from native code, this passes the pointer straight to Allocator.Free.
    /// </summary>
    [UnmanagedCallersOnly]
    internal static void Free(IntPtr ptr)
    {
        Allocator<IMaterialsObserver>.Free(ptr);
    }
}
#pragma warning restore CA1822 // Mark members as static
