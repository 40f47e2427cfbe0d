/*
 * Wraps a Ruby UI::Command so managed code can read and write its menu, status bar, tooltip and
 * icon texts, and can react when the command runs or is validated. The Ruby class is looked up
 * once, in the static constructor. Two unmanaged callbacks get the command back from a GC handle
 * passed as the block data. One raises Executed. The other raises SetValidationProc and turns the
 * handler's answer into a menu state flag. Neither callback lets an exception escape into native
 * code: both pass it to RubyApi.RecoverFromException and return its result.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.UI;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;

internal partial class Command : RubyInstance, ICommand
{
    static Command()
    {
        CommandClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "UI"), "Command");
    }

    private static RubyValue CommandClass { get; }
    public event EventHandler? Executed;
    public event EventHandler<CommandValidationProcEventArgs>? SetValidationProc;

    /// <summary>
    /// Has the signature of a Ruby block function. The block argument and the arguments are
    /// ignored, and only the data handle is used, to find the command to notify.
    /// </summary>
    [UnmanagedCallersOnly]
    unsafe static RubyValue ExecuteFunc(RubyValue blockArg, RubyValue data, int numberOfArguments, RubyValue* args)
    {
        try
        {
            var command = RubyValue.FromGCHandle<Command>(data);
            command.Executed?.Invoke(command, EventArgs.Empty);
            return RubyValue.Nil;
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    [UnmanagedCallersOnly]
    unsafe static RubyValue SetValidationProcFunc(RubyValue blockArg, RubyValue data, int numberOfArguments, RubyValue* argss)
    {
        try
        {
            var command = RubyValue.FromGCHandle<Command>(data);
            // IsEnabled starts as true, so the item stays enabled when no handler is attached or
            // when the handler leaves the value alone.
            var args = new CommandValidationProcEventArgs()
            {
                IsEnabled = true,
            };
            command.SetValidationProc?.Invoke(command, args);

            // IsChecked is tested first, so a checked item returns 8 even when a handler also sets
            // IsEnabled to false.
            if (args.IsChecked)
                return 8; // MF_CHECKED
            else if (args.IsEnabled)
                return 0; // MF_ENABLED,
            else
                return 1; // MF_GRAYED
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    /// <summary>
    /// Each of these properties calls the matching Ruby getter or setter on every access. Nothing
    /// is cached, so a read always shows the current Ruby state.
    /// </summary>
    public string MenuText
    {
        get
        {
            return (string)RubyApi.rb_funcallv(Value, "menu_text");
        }

        set
        {
            RubyApi.rb_funcallv(Value, "menu_text=", value);
        }
    }
    public string StatusBarText
    {
        get
        {
            return (string)RubyApi.rb_funcallv(Value, "status_bar_text");
        }

        set
        {
            RubyApi.rb_funcallv(Value, "status_bar_text=", value);
        }
    }
    public string ToolTip
    {
        get
        {
            return (string)RubyApi.rb_funcallv(Value, "tooltip");
        }

        set
        {
            RubyApi.rb_funcallv(Value, "tooltip=", value);
        }
    }
    public string SmallIconPath
    {
        get
        {
            return (string)RubyApi.rb_funcallv(Value, "small_icon");
        }

        set
        {
            RubyApi.rb_funcallv(Value, "small_icon=", value);
        }
    }
    public string LargeIconPath
    {
        get
        {
            return (string)RubyApi.rb_funcallv(Value, "large_icon");
        }

        set
        {
            RubyApi.rb_funcallv(Value, "large_icon=", value);
        }
    }
}
