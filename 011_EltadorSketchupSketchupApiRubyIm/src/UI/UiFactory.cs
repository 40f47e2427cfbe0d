/*
 * Entry point that builds toolbars and commands, looks up menus and shows message boxes through
 * the Ruby UI module. InvokeMenuCallback is the unmanaged bridge for menu callbacks: Ruby passes
 * the menu as the block argument and a GCHandle to an Action<IMenu> as data.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.SketchupApi.UI;
using Menu = Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup.Menu;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;


public class UiFactory : IUiFactory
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

    [UnmanagedCallersOnly]
    internal static unsafe RubyValue InvokeMenuCallback(RubyValue blockArg, RubyValue data, int numberOfArguments, RubyValue* args)
    {
        try
        {
            // Data must hold a GCHandle to an Action<IMenu>; the menu passed by Ruby arrives in
            // blockArg.
            var callback = RubyValue.FromGCHandle<Action<IMenu>>(data);
            var menu = new Menu(blockArg);
            callback(menu);
            return RubyValue.Nil;
        }
        catch (Exception x)
        {
            return RubyApi.RecoverFromException(x);
        }
    }

    public IMenu GetMenu(string name)
    {
        return new Menu(RubyApi.rb_funcallv(UiModule, "menu", (RubyValue)name));
    }

    public int CreateMessagebox(string message)
    {
        // Returns the messagebox result converted to int.
        return (int)RubyApi.rb_funcallv(UiModule, "messagebox", (RubyValue)message);
    }
}
