/*
 * Turns the host's page-collection notifications, which arrive as unmanaged callbacks, into calls
 * on the managed IPagesObserver registered behind the Ruby observer object passed as self. Each
 * callback wraps the Ruby arguments with Entity.Create, looks the observer up through
 * Allocator.Get, and returns nil. An exception is converted by RecoverFromException, so it never
 * unwinds across the native boundary. Free hands the pointer back to Allocator to release that
 * observer's entry.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal static partial class PagesObserver
{
    //
    // callbacks
    //

    [UnmanagedCallersOnly]
    private static RubyValue OnContentsModified(RubyValue self, RubyValue pages)
    {
        try
        {
            var pagesImpl = Entity.Create<Pages>(pages);
            // The notification is skipped entirely when the pages value yields no wrapper.
            if (pagesImpl is not null)
                Allocator<IPagesObserver>.Get(self).OnContentsModified(pagesImpl);
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnElementAdded(RubyValue self, RubyValue pages, RubyValue page)
    {
        try
        {
            var pagesImpl = Entity.Create<Pages>(pages);
            var pageImpl = Entity.Create<IPage>(page);
            // Only the page is checked here; pages is passed on even if its wrapper is null.
            if (pageImpl is not null)
                Allocator<IPagesObserver>.Get(self).OnElementAdded(pagesImpl!, pageImpl);
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }

    [UnmanagedCallersOnly]
    private static RubyValue OnElementRemoved(RubyValue self, RubyValue pages, RubyValue page)
    {
        try
        {
            var pagesImpl = Entity.Create<Pages>(pages);
            var pageImpl = Entity.Create<IPage>(page);
            // Unlike the added case nothing is checked, so the observer may receive null for
            // either argument.
            Allocator<IPagesObserver>.Get(self).OnElementRemoved(pagesImpl!, pageImpl);
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }
    
    //
    // classes etc.
    //
    
    private static readonly RubyValue ThisClass;

    [UnmanagedCallersOnly]
    internal static void Free(nint ptr) => Allocator<IPagesObserver>.Free(ptr);
}
