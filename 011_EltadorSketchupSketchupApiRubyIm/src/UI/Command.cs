/*
 * Wraps a Ruby UI::Command so the plugin can read and set its texts and icon paths and react when
 * the application runs or checks the command. Every property is a direct Ruby call on Value, with
 * nothing cached. Two unmanaged callbacks get the Command back from a GCHandle in their data
 * argument and raise the matching .NET event. Any exception is turned into a Ruby-side result so
 * it never crosses the native boundary.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.UI;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;


partial class Command : RubyInstance, ICommand
{
    static Command()
    {
        // Resolved once per process, so the Ruby UI::Command constant must exist before the
        // Command type is first touched.
        CommandClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "UI"), "Command");
    }

    private static RubyValue CommandClass { get; }

    #region Properties

    public string MenuText
    {
        get => (string)RubyApi.rb_funcallv(Value, "menu_text");
        set => RubyApi.rb_funcallv(Value, "menu_text=", (RubyValue)value);
    }

    public string StatusBarText
    {
        get => (string)RubyApi.rb_funcallv(Value, "status_bar_text");
        set => RubyApi.rb_funcallv(Value, "status_bar_text=", (RubyValue)value);
    }

    public string ToolTip
    {
        get => (string)RubyApi.rb_funcallv(Value, "tooltip");
        set => RubyApi.rb_funcallv(Value, "tooltip=", (RubyValue)value);
    }

    /// <summary>
    /// File path to a small icon
    /// </summary>
    public string SmallIconPath
    {
        get => (string)RubyApi.rb_funcallv(Value, "small_icon");
        set => RubyApi.rb_funcallv(Value, "small_icon=", (RubyValue)value);
    }

    /// <summary>
    /// File path to a large icon
    /// </summary>
    public string LargeIconPath
    {
        get => (string)RubyApi.rb_funcallv(Value, "large_icon");
        set => RubyApi.rb_funcallv(Value, "large_icon=", (RubyValue)value);
    }

    #endregion

    public event EventHandler? Executed;

    [UnmanagedCallersOnly]
    private static unsafe RubyValue ExecuteFunc(RubyValue blockArg, RubyValue data, int numberOfArguments,
        RubyValue* args)
    {
        try
        {
            // The data argument must carry a GCHandle to a Command, or this cast fails and the
            // error path below runs.
            var command = RubyValue.FromGCHandle<Command>(data);
            command.Executed?.Invoke(command, EventArgs.Empty);
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }

    public event EventHandler<CommandValidationProcEventArgs>? SetValidationProc;

    [UnmanagedCallersOnly]
    private static unsafe RubyValue SetValidationProcFunc(RubyValue blockArg, RubyValue data,
        int numberOfArguments, RubyValue* argss)
    {
        try
        {
            var command = RubyValue.FromGCHandle<Command>(data);
            // IsEnabled starts true, so with no handler attached the callback returns 0.
            var eventArgs = new CommandValidationProcEventArgs { IsEnabled = true };
            command.SetValidationProc?.Invoke(command, eventArgs);
            // IsChecked wins over IsEnabled: checked gives 8 whatever IsEnabled says, otherwise
            // enabled gives 0 and disabled gives 1, e.g. IsChecked false and IsEnabled false
            // returns 1.
            return (RubyValue)(eventArgs.IsChecked ? 8 : eventArgs.IsEnabled ? 0 : 1);
        }
        catch (Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }
}
