/*
 * Turns Ruby layer-collection notifications into calls on a managed ILayersObserver. Each callback
 * is a native entry point that receives the Ruby observer object as self, and Allocator resolves
 * self to the managed observer. The raw arguments are wrapped in fresh Layers, Layer or
 * LayerFolder objects, and nil is returned to Ruby. Free hands a pointer back to Allocator.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal static class LayersObserver
    {
        /// <summary>
        /// The Ruby class is created through Allocator when this type's static fields are
        /// initialized.
        /// </summary>
        private static readonly RubyValue ThisClass = Allocator<ILayersObserver>.CreateClass();

        [UnmanagedCallersOnly]
        private static RubyValue OnCurrentLayerChanged(RubyValue self, RubyValue layers, RubyValue layer)
        {
            try
            {
                // Each notification builds new wrappers, so an observer cannot rely on reference
                // identity between calls for the same Ruby layer.
                Allocator<ILayersObserver>.Get(self).OnCurrentLayerChanged(new Layers(layers), new Layer(layer));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                // Managed exceptions must not unwind through an UnmanagedCallersOnly method into
                // the native caller. So every callback catches them and returns what
                // RubyApi.RecoverFromException gives back.
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnLayerAdded(RubyValue self, RubyValue layers, RubyValue layer)
        {
            try
            {
                // Uses the same dispatch as the current-layer callback, here for an added layer.
                Allocator<ILayersObserver>.Get(self).OnLayerAdded(new Layers(layers), new Layer(layer));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnLayerChanged(RubyValue self, RubyValue layers, RubyValue layer)
        {
            try
            {
                // Uses the same dispatch, here for a layer whose properties changed.
                Allocator<ILayersObserver>.Get(self).OnLayerChanged(new Layers(layers), new Layer(layer));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnLayerRemoved(RubyValue self, RubyValue layers, RubyValue layer)
        {
            try
            {
                // The managed observer is handed the Layers wrapper alone.
                Allocator<ILayersObserver>.Get(self).OnLayerRemoved(new Layers(layers));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }
        
        [UnmanagedCallersOnly]
        private static RubyValue OnRemoveAllLayers(RubyValue self, RubyValue layers)
        {
            try
            {
                // Takes only self and the collection, and the managed observer gets the collection
                // wrapper.
                Allocator<ILayersObserver>.Get(self).OnRemoveAllLayers(new Layers(layers));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnLayerFolderChanged(RubyValue self, RubyValue layers, RubyValue folder)
        {
            try
            {
                // The folder argument is wrapped directly in a new LayerFolder, with no nil check.
                Allocator<ILayersObserver>.Get(self).OnLayerFolderChanged(new Layers(layers), new LayerFolder(folder));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnLayerFolderRemoved(RubyValue self, RubyValue layers, RubyValue folder)
        {
            try
            {
                // As with layer removal, only the Layers wrapper reaches the observer.
                Allocator<ILayersObserver>.Get(self).OnLayerFolderRemoved(new Layers(layers));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnParentFolderChanged(RubyValue self, RubyValue layers, RubyValue layer)
        {
            try
            {
                // The layer whose parent folder changed is wrapped as a Layer and passed along
                // with its collection.
                Allocator<ILayersObserver>.Get(self).OnParentFolderChanged(new Layers(layers), new Layer(layer));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }
            
        [UnmanagedCallersOnly]
        internal static void Free(IntPtr ptr)
        {
            // Returns the pointer to Allocator for release; it is marked UnmanagedCallersOnly like
            // the callbacks, so native code can call it directly.
            Allocator<ILayersObserver>.Free(ptr);
        }
    }
}
