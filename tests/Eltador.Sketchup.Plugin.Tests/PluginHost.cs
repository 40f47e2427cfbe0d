using Eltador.Ruby;
using Eltador.Sketchup.Host;
using Eltador.Sketchup.Plugin;
using Microsoft.Extensions.DependencyInjection;

namespace Eltador.Sketchup.Plugin.Tests;

/// <summary>
/// The host stand-in with the plug-in loaded once for all tests, as the host program loads it: the
/// extension's Ruby loader calls the plug-in's start on the Ruby thread.
/// </summary>
internal static class PluginHost
{
    private static readonly StringWriter s_log = new();

    /// <summary>Standard error from the plug-in's start: its logger writes here, and each write holds this writer's lock.</summary>
    private static readonly TextWriter s_errors = TextWriter.Synchronized(s_log);

    /// <summary>What was written to standard error since the plug-in started, read under the writers' lock.</summary>
    public static string Log
    {
        get
        {
            lock (s_errors)
            {
                return s_log.ToString();
            }
        }
    }

    private static readonly Lazy<SketchupPlugin> Started = new(() => RubyVm.Invoke(() =>
    {
        Console.SetError(s_errors);
        PluginLoader.Define();
        RubyApi.rb_eval_string("Eltador::EXTENSION.load");
        return PluginLoader.Plugin ?? throw new InvalidOperationException("The plug-in did not start", PluginLoader.StartError);
    }));

    public static SketchupPlugin Plugin => Started.Value;

    public static T Get<T>() where T : notnull => Plugin.Services.GetRequiredService<T>();

    /// <summary>Runs code on the host's (Ruby) thread.</summary>
    public static T Run<T>(Func<T> func)
    {
        _ = Plugin;
        return RubyVm.Invoke(func);
    }

    public static void Run(Action action) => Run(() => { action(); return 0; });

    public static RubyValue Eval(string code) => Run(() => RubyApi.rb_eval_string(code));

    public static string EvalString(string code) => Run(() => (string)RubyApi.rb_eval_string(code));

    /// <summary>A click on the "Eltador" toolbar's button with this title (validated, and run unless greyed).</summary>
    public static void Click(string title) =>
        Eval($"UI.toolbars.find {{ |t| t.name == 'Eltador' }}.items.compact.find {{ |i| i.menu_text == {System.Text.Json.JsonSerializer.Serialize(title)} }}.invoke");

    /// <summary>Waits until the condition holds (running the UI thread's work meanwhile), at most ten seconds.</summary>
    public static async Task Until(Func<bool> condition)
    {
        for (var deadline = DateTime.UtcNow.AddSeconds(10); !condition() && DateTime.UtcNow < deadline; await Task.Delay(10))
        {
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        }
    }

    /// <summary>Waits for the first event a subscription reports, failing after five seconds.</summary>
    public static async Task<T> Next<T>(Action<Action<T>> subscribe, Action trigger)
    {
        var received = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        subscribe(value => received.TrySetResult(value));
        trigger();
        return await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
    }
}
