/*
 * Forwards the host's model events (active path changes, before and after saves, and transaction
 * start, commit, abort, undo, redo and empty) from the Ruby runtime to a managed IModelObserver.
 * Each callback is entered straight from native code. It looks up the managed observer bound to
 * the Ruby receiver through Allocator, wraps the model argument in a new Model and returns nil.
 * Exceptions are caught at every entry point and passed to RecoverFromException, whose result is
 * returned instead of nil. FreeObserver releases the allocator entry for a pointer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class ModelObserver
{
  private static readonly RubyValue ThisClass;

  /// <summary>
  /// UnmanagedCallersOnly methods can be reached only through a native function pointer and not
  /// from managed code, and an exception escaping one ends the process. That is why every callback
  /// here wraps its whole body in try/catch.
  /// </summary>
  [UnmanagedCallersOnly]
  private static RubyValue OnActivePathChanged(RubyValue self, RubyValue model)
  {
    try
    {
      // A new Model wrapper is built for each event, so the observer gets a separate wrapper
      // object on every call, even for the same model.
      Allocator<IModelObserver>.Get(self).OnActivePathChanged(new Model(model));
      return RubyValue.Nil;
    }
    catch (Exception e)
    {
      // The exception is not rethrown; the observer's failure becomes whatever
      // RecoverFromException returns to Ruby.
      return Ruby.RubyApi.RecoverFromException(e);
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
      return Ruby.RubyApi.RecoverFromException(e);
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
      return Ruby.RubyApi.RecoverFromException(e);
    }
  }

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
      return Ruby.RubyApi.RecoverFromException(e);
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
      return Ruby.RubyApi.RecoverFromException(e);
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
      return Ruby.RubyApi.RecoverFromException(e);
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
      return Ruby.RubyApi.RecoverFromException(e);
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
      return Ruby.RubyApi.RecoverFromException(e);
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
      return Ruby.RubyApi.RecoverFromException(e);
    }
  }

  /// <summary>
  /// Frees the managed observer that Allocator holds for this pointer; Get must not be called for
  /// it afterwards.
  /// </summary>
  [UnmanagedCallersOnly]
  internal static void FreeObserver(IntPtr ptr)
  {
    Allocator<IModelObserver>.Free(ptr);
  }
}
