/*
 * Registers a managed context-menu handler: the host calls InvokeMenuAction with its menu each
 * time it builds a context menu.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;

public partial class UiFactory
{
    public unsafe void AddContextMenuHandler(Action<IMenu> handler)
    {
        var handle = GCHandle.Alloc(handler);
        RubyApi.rb_block_call(UiModule, "add_context_menu_handler", [], &InvokeMenuAction, RubyValue.FromPointer(GCHandle.ToIntPtr(handle)));
    }
}
