/*
 * Receives scene-list events from Ruby and forwards them to the IPagesObserver that
 * Allocator<IPagesObserver>.Get finds for self. Each callback wraps the raw collection in a new
 * Pages, and the add and remove events also wrap the affected scene in a new Page. Failures are
 * caught and passed to RubyApi.RecoverFromException, so no exception crosses the native boundary.
 * FreeObserver forwards a pointer to Allocator<IPagesObserver>.Free.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal static class PagesObserver
    {
        private static readonly RubyValue ThisClass = "Eltador::Sketchup::SketchupApi::Sketchup::PagesObserver";
        
        [UnmanagedCallersOnly]
        private static RubyValue OnContentsModified(RubyValue self, RubyValue pages)
        {
            try
            {
                Allocator<IPagesObserver>.Get(self).OnContentsModified(new Pages(pages));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnElementAdded(RubyValue self, RubyValue pages, RubyValue page)
        {
            try
            {
                Allocator<IPagesObserver>.Get(self).OnElementAdded(new Pages(pages), new Page(page));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnElementRemoved(RubyValue self, RubyValue pages, RubyValue page)
        {
            try
            {
                Allocator<IPagesObserver>.Get(self).OnElementRemoved(new Pages(pages), new Page(page));
                return RubyValue.Nil;
            }
            catch (Exception e)
            {
                return RubyApi.RecoverFromException(e);
            }
        }

        /// <summary>
        /// Has no exception guard, unlike the event callbacks.
        /// </summary>
        [UnmanagedCallersOnly]
        internal static void FreeObserver(nint ptr)
        {
            Allocator<IPagesObserver>.Free(ptr);
        }
    }
}
