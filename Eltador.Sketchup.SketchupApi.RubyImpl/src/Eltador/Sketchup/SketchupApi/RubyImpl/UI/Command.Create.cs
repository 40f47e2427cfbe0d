/*
 * Creates the Ruby UI::Command: ExecuteFunc is its block and SetValidationProcFunc its validation
 * proc, both finding this command through a weak GC handle, so the command lives only as long as
 * its owners hold it (Toolbar and Menu root it).
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;

internal partial class Command
{
    public unsafe Command(string menuText) : base(RubyValue.Nil)
    {
        var handle = RubyValue.FromPointer(GCHandle.ToIntPtr(GCHandle.Alloc(this, GCHandleType.Weak)));
        Value = RubyApi.rb_block_call(CommandClass, "new", [menuText], &ExecuteFunc, handle);
        RubyApi.rb_gc_register_mark_object(Value);
        RubyApi.rb_block_call(Value, "set_validation_proc", [], &SetValidationProcFunc, handle);
    }
}
