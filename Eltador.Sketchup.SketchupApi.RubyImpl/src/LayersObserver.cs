/*
 * Holds the native entry points the Ruby runtime calls when the layer collection changes. Each
 * callback finds the managed ILayersObserver behind the Ruby self through Ruby.Allocator, wraps
 * the Ruby arguments with Entity.Create, forwards them to the matching interface method and
 * returns nil. FreeObserver releases the allocator's hold on an observer.
 */
using System;
using System.Runtime.InteropServices;

using Eltador.Sketchup.SketchupApi.Sketchup;

using Eltador.Ruby;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static partial class LayersObserver
{
	private static readonly RubyValue ThisClass;

	/// <summary>
	/// An UnmanagedCallersOnly method must not let an exception escape into native code. Every
	/// callback therefore catches all exceptions and returns whatever RubyApi.RecoverFromException
	/// produces, in place of nil.
	/// </summary>
	[UnmanagedCallersOnly]
	private static RubyValue OnCurrentLayerChanged(RubyValue self, RubyValue layers, RubyValue layer)
	{
		try
		{
            // Get maps the Ruby self back to its managed observer. The order of this lookup and
            // the argument wrapping differs between callbacks and does not affect the result.
            var observer = Ruby.Allocator<ILayersObserver>.Get(self);
            var ilayer = Entity.Create<ILayer>(layer);
			var ilayers = Entity.Create<ILayers>(layers);
			observer.OnCurrentLayerChanged(ilayers, ilayer);
			return RubyValue.Nil;
		}
		catch (Exception ex)
		{
			return RubyApi.RecoverFromException(ex);
		}
	}

	[UnmanagedCallersOnly]
	private static RubyValue OnLayerAdded(RubyValue self, RubyValue layers, RubyValue layer)
	{
		try
		{
			var ilayer = Entity.Create<ILayer>(layer);
			var ilayers = Entity.Create<ILayers>(layers);
			var observer = Ruby.Allocator<ILayersObserver>.Get(self);
			observer.OnLayerAdded(ilayers, ilayer);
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
			var ilayer = Entity.Create<ILayer>(layer);
			var ilayers = Entity.Create<ILayers>(layers);
			var observer = Ruby.Allocator<ILayersObserver>.Get(self);
			observer.OnLayerChanged(ilayers, ilayer);
			return RubyValue.Nil;
		}
		catch (Exception ex)
		{
			return RubyApi.RecoverFromException(ex);
		}
	}

	/// <summary>
	/// The removed layer argument is not wrapped; the observer only receives the collection.
	/// </summary>
	[UnmanagedCallersOnly]
	private static RubyValue OnLayerRemoved(RubyValue self, RubyValue layers, RubyValue layer)
	{
		try
		{
			var ilayers = Entity.Create<ILayers>(layers);
			var observer = Ruby.Allocator<ILayersObserver>.Get(self);
			observer.OnLayerRemoved(ilayers);
			return RubyValue.Nil;
		}
		catch (Exception ex)
		{
			return RubyApi.RecoverFromException(ex);
		}
	}

	/// <summary>
	/// Takes only self and the collection, two arguments rather than three like the other
	/// callbacks.
	/// </summary>
	[UnmanagedCallersOnly]
	private static RubyValue OnRemoveAllLayers(RubyValue self, RubyValue layers)
	{
		try
		{
			var observer = Ruby.Allocator<ILayersObserver>.Get(self);
			var ilayers = Entity.Create<ILayers>(layers);
			observer.OnRemoveAllLayers(ilayers);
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
			var layer_folder = Entity.Create<ILayerFolder>(folder);
			var ilayers = Entity.Create<ILayers>(layers);
			var observer = Ruby.Allocator<ILayersObserver>.Get(self);
			observer.OnLayerFolderChanged(ilayers, layer_folder);
			return RubyValue.Nil;
		}
		catch (Exception ex)
		{
			return RubyApi.RecoverFromException(ex);
		}
	}

	/// <summary>
	/// As with OnLayerRemoved, only the collection reaches the observer, and the folder argument is
	/// not used.
	/// </summary>
	[UnmanagedCallersOnly]
	private static RubyValue OnLayerFolderRemoved(RubyValue self, RubyValue layers, RubyValue folder)
	{
		try
		{
			var ilayers = Entity.Create<ILayers>(layers);
			var observer = Ruby.Allocator<ILayersObserver>.Get(self);
			observer.OnLayerFolderRemoved(ilayers);
			return RubyValue.Nil;
		}
		catch (Exception ex)
		{
			return RubyApi.RecoverFromException(ex);
		}
	}

	/// <summary>
	/// The third argument is wrapped as an ILayer, not a folder, and passed on with the collection.
	/// </summary>
	[UnmanagedCallersOnly]
	private static RubyValue OnParentFolderChanged(RubyValue self, RubyValue layers, RubyValue layer)
	{
		try
		{
			var ilayer = Entity.Create<ILayer>(layer);
			var ilayers = Entity.Create<ILayers>(layers);
			var observer = Ruby.Allocator<ILayersObserver>.Get(self);
			observer.OnParentFolderChanged(ilayers, ilayer);

			return RubyValue.Nil;
		}
		catch (Exception ex)
		{
			return RubyApi.RecoverFromException(ex);
		}
	}

	/// <summary>
	/// Releases, through Ruby.Allocator, the managed observer stored under ptr. Unlike the event
	/// callbacks, it returns nothing to Ruby.
	/// </summary>
	[UnmanagedCallersOnly]
	internal static void FreeObserver(nint ptr)
	{
        Ruby.Allocator<ILayersObserver>.Free(ptr);
	}
}
