/*
 * Wraps a Ruby menu object and forwards item, separator and submenu additions to its Ruby methods;
 * AddSubmenu wraps the Ruby submenu that comes back.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.UI;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

public class Menu : RubyInstance, SketchupApi.Sketchup.IMenu
{
    public Menu(RubyValue value) : base(value)
    {
    }

    public void AddItem(ICommand command)
    {
        // The cast throws InvalidCastException for any ICommand that is not also an IRubyInstance.
        RubyApi.rb_funcallv(Value, "add_item", ((IRubyInstance)command).Value);
        // The GCHandle keeps the managed command from being collected; the handle itself is not
        // stored.
        GCHandle.Alloc(command);
    }

    public void AddSeparator()
    {
        RubyApi.rb_funcallv(Value, "add_separator");
    }

    public SketchupApi.Sketchup.IMenu AddSubmenu(string title)
    {
        return new Menu(RubyApi.rb_funcallv(Value, "add_submenu", title));
    }
}
