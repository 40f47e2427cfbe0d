/*
 * Wraps a Ruby UI::Toolbar created by name. Items, separators and visibility changes are forwarded
 * one to one as Ruby method calls.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.UI;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;

internal class Toolbar : RubyInstance, IToolbar
{
    static Toolbar()
    {
        ToolbarClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "UI"), "Toolbar");
    }
    /// <summary>
    /// The base is built with Nil and Value is assigned afterwards, because the Ruby object only
    /// exists once UI::Toolbar.new returns.
    /// </summary>
    public Toolbar(string name)
        : base(RubyValue.Nil)
    {
        Value = RubyApi.rb_funcallv(ToolbarClass, "new", name);
    }

    static RubyValue ToolbarClass { get; }

    public bool IsVisible => (bool)RubyApi.rb_funcallv(Value, "visible?");

    public void AddItem(ICommand command)
    {
        RubyApi.rb_funcallv(Value, "add_item", ((IRubyInstance)command).Value);
        // The handle is never stored or released, so every added command stays reachable for the
        // life of the process. Adding the same command twice allocates a second handle.
        GCHandle.Alloc(command); // prevent command from GC and destroying the callback
    }

    public void AddSeparator()
    {
        RubyApi.rb_funcallv(Value, "add_separator");
    }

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
}
