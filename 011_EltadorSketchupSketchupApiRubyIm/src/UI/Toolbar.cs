/*
 * Wraps a Ruby UI::Toolbar built by name and forwards item, separator and visibility calls to it.
 * Commands added here are kept reachable by a GC handle.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.UI;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;


class Toolbar : RubyInstance, IToolbar
{
    static Toolbar()
    {
        ToolbarClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "UI"), "Toolbar");
    }
    public Toolbar(string name) : base(RubyValue.Nil)
    {
        // The base gets Nil first because the Ruby toolbar can only be created after the class
        // constant is known; Value is then replaced.
        base.Value = RubyApi.rb_funcallv(ToolbarClass, "new", (RubyValue)name);
    }

    private static RubyValue ToolbarClass { get; }

    #region Drawing Methods

    public void AddItem(ICommand command)
    {
        // The command must also implement IRubyInstance, otherwise this cast throws before
        // anything is added.
        RubyApi.rb_funcallv(Value, "add_item", ((IRubyInstance) command).Value);
        // The handle is discarded, so the command stays reachable for the garbage collector from
        // then on while the toolbar can still invoke it.
        GCHandle.Alloc(command);
    }

    public void AddSeparator()
    {
        RubyApi.rb_funcallv(Value, "add_separator");
    }

    #endregion

    #region Properties

    public void Show()
    {
        RubyApi.rb_funcallv(Value, "show");
    }

    public void Hide()
    {
        RubyApi.rb_funcallv(Value, "hide");
    }

    public void Restore()
    {
        RubyApi.rb_funcallv(Value, "restore");
    }

    public bool IsVisible => (bool)RubyApi.rb_funcallv(Value, "visible?");
    #endregion
}
