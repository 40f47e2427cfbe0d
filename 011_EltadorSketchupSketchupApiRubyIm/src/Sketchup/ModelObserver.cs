/*
 * Receives model events from the Ruby runtime and passes each one to a managed IModelObserver.
 * Every callback looks up the observer for the Ruby receiver self through
 * Allocator<IModelObserver>.Get, wraps the raw model in a new Model, calls the matching interface
 * method and returns Ruby nil. All nine callbacks share that shape and differ only in the
 * interface method they call. Each callback catches any exception and returns whatever
 * RubyApi.RecoverFromException gives back. FreeObserver only hands a pointer to
 * Allocator<IModelObserver>.Free.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal static class ModelObserver
    {
        private static readonly RubyValue ThisClass = "Eltador::Sketchup::SketchupApi::Sketchup::ModelObserver";
        
        /// <summary>
        /// UnmanagedCallersOnly means the method is reached through a native function pointer, not
        /// from managed code. An exception escaping such a method would end the process, so every
        /// callback keeps its body inside try/catch.
        /// </summary>
        [UnmanagedCallersOnly]
        private static RubyValue OnActivePathChanged(RubyValue self, RubyValue model)
        {
            try
            {
                // A new Model wrapper is built on every call, so two events for the same model do
                // not give the observer the same C# object, and reference equality between them
                // does not hold.
                Allocator<IModelObserver>.Get(self).OnActivePathChanged(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                // The value RecoverFromException returns becomes the callback's return value to
                // Ruby in place of nil, and the other callbacks handle failures the same way.
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnPreSaveModel(RubyValue self, RubyValue model)
        {
            try
            {
                Allocator<IModelObserver>.Get(self).OnPreSaveModel(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnPostSaveModel(RubyValue self, RubyValue model)
        {
            try
            {
                Allocator<IModelObserver>.Get(self).OnPostSaveModel(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        /// <summary>
        /// The callbacks from here through OnTransactionUndo follow the same pattern as the save
        /// callbacks above, each calling the IModelObserver method of the same name.
        /// </summary>
        [UnmanagedCallersOnly]
        private static RubyValue OnTransactionAbort(RubyValue self, RubyValue model)
        {
            try
            {
                Allocator<IModelObserver>.Get(self).OnTransactionAbort(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnTransactionCommit(RubyValue self, RubyValue model)
        {
            try
            {
                Allocator<IModelObserver>.Get(self).OnTransactionCommit(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnTransactionEmpty(RubyValue self, RubyValue model)
        {
            try
            {
                Allocator<IModelObserver>.Get(self).OnTransactionEmpty(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnTransactionRedo(RubyValue self, RubyValue model)
        {
            try
            {
                Allocator<IModelObserver>.Get(self).OnTransactionRedo(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnTransactionStart(RubyValue self, RubyValue model)
        {
            try
            {
                Allocator<IModelObserver>.Get(self).OnTransactionStart(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnTransactionUndo(RubyValue self, RubyValue model)
        {
            try
            {
                Allocator<IModelObserver>.Get(self).OnTransactionUndo(new Model(model));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        /// <summary>
        /// Unlike the private event callbacks, this one is internal, so it is reachable from
        /// elsewhere in the assembly. It has no exception guard and only forwards ptr to
        /// Allocator&lt;IModelObserver&gt;.Free.
        /// </summary>
        [UnmanagedCallersOnly]
        internal static void FreeObserver(nint ptr)
        {
            Allocator<IModelObserver>.Free(ptr);
        }
    }
}
