/*
 * Entry point for creating toolbars and commands, looking up menus and showing message boxes
 * through the Ruby UI module. It also holds the native callback that runs a managed menu action.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.SketchupApi.UI;
using RubyImpl = Eltador.Sketchup.SketchupApi.RubyImpl;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;

public partial class UiFactory : IUiFactory
{
    static UiFactory()
    {
        UiModule = RubyApi.rb_const_get(RubyApi.Object, "UI");
    }

    public static RubyValue UiModule { get; }

    public IToolbar CreateToolbar(string name)
    {
        return new Toolbar(name);
    }

    public ICommand CreateCommand(string menuText)
    {
        return new Command(menuText);
    }

    public IMenu GetMenu(string name)
    {
        return new RubyImpl.Sketchup.Menu(RubyApi.rb_funcallv(UiModule, "menu", name));
    }

    public int CreateMessagebox(string message)
    {
        // Whatever Ruby returns from the messagebox call is converted to an int and returned
        // unchanged.
        return (int)RubyApi.rb_funcallv(UiModule, "messagebox", message);
    }

    /// <summary>
    /// The data handle must refer to an Action&lt;IMenu&gt;. The Ruby menu arrives as the block
    /// argument, is wrapped in a new Menu and passed to that action.
    /// </summary>
    [UnmanagedCallersOnly]
    internal unsafe static RubyValue InvokeMenuAction(RubyValue blockArg, RubyValue data, int numberOfArguments, RubyValue* args)
    {
        try
        {
            var action = RubyValue.FromGCHandle<Action<IMenu>>(data);
            action(new RubyImpl.Sketchup.Menu(blockArg));
            return RubyValue.Nil;
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }
}
