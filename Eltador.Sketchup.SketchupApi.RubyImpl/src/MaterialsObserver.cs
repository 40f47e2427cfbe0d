/*
 * Native callbacks that Ruby invokes when the materials collection reports an addition, change,
 * removal, undo/redo or a new current material. Each one looks up the managed observer bound to
 * the Ruby self, wraps the material and forwards it. Exceptions never cross into Ruby: they are
 * handed to RubyApi.RecoverFromException, and its value is returned in place of nil. Free releases
 * the allocator entry behind a native pointer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
	internal static partial class MaterialsObserver
	{
		private static readonly RubyValue ThisClass;

		/// <summary>
		/// UnmanagedCallersOnly lets native code call this through a function pointer, and C# code
		/// cannot call it directly; the materials argument is accepted only to match the callback's
		/// shape.
		/// </summary>
		[UnmanagedCallersOnly]
		[SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "<Ausstehend>")]
		private static RubyValue OnMaterialAdd(RubyValue self, RubyValue materials, RubyValue material)
		{
			try
			{
				var mat = Entity.Create<IMaterial>(material);
				// Add, change and undo/redo skip the observer entirely when the material cannot be
				// wrapped.
				if (mat != null)
					Allocator<IMaterialsObserver>.Get(self).OnMaterialAdd(mat);

				return RubyValue.Nil;
			}
			catch (Exception ex)
			{
				return RubyApi.RecoverFromException(ex);
			}
		}

		[UnmanagedCallersOnly]
		[SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "<Ausstehend>")]
		private static RubyValue OnMaterialChange(RubyValue self, RubyValue materials, RubyValue material)
		{
			try
			{
				var mat = Entity.Create<IMaterial>(material);
				if (mat != null)
					Allocator<IMaterialsObserver>.Get(self).OnMaterialChange(mat);

				return RubyValue.Nil;
			}
			catch (Exception ex)
			{
				return RubyApi.RecoverFromException(ex);
			}
		}

		[UnmanagedCallersOnly]
		[SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "<Ausstehend>")]
		private static RubyValue OnMaterialRemove(RubyValue self, RubyValue materials, RubyValue material)
		{
			try
			{
				var mat = Entity.Create<IMaterial>(material);
				// Unlike add and change, this forwards the wrapper even when it is null, so
				// OnMaterialRemove must accept a null material.
				Allocator<IMaterialsObserver>.Get(self).OnMaterialRemove(mat);

				return RubyValue.Nil;
			}
			catch (Exception ex)
			{
				return RubyApi.RecoverFromException(ex);
			}
		}

		[UnmanagedCallersOnly]
		[SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "<Ausstehend>")]
		private static RubyValue OnMaterialUndoRedo(RubyValue self, RubyValue materials, RubyValue material)
		{
			try
			{
				var mat = Entity.Create<IMaterial>(material);
				if (mat != null)
					Allocator<IMaterialsObserver>.Get(self).OnMaterialUndoRedo(mat);

				return RubyValue.Nil;
			}
			catch (Exception ex)
			{
				return RubyApi.RecoverFromException(ex);
			}
		}

		[UnmanagedCallersOnly]
		[SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "<Ausstehend>")]
		private static RubyValue OnMaterialSetCurrent(RubyValue self, RubyValue materials, RubyValue material)
		{
			try
			{
				// The observer is looked up before the material is wrapped, and the material is
				// passed on even when it is null.
				var observer = Allocator<IMaterialsObserver>.Get(self);
				var mat = Entity.Create<IMaterial>(material);
				observer.OnMaterialSetCurrent(mat);

				return RubyValue.Nil;
			}
			catch (Exception ex)
			{
				return RubyApi.RecoverFromException(ex);
			}
		}

		/// <summary>
		/// Releases the entry that Allocator holds for ptr, so the observer behind that pointer can
		/// no longer be fetched.
		/// </summary>
		[UnmanagedCallersOnly]
		internal static void Free(nint ptr)
		{
			Allocator<IMaterialsObserver>.Free(ptr);
		}
	}
}
