// Stand-in for the CAD host's embedded Ruby: starts the real Ruby VM (Debian's libruby3.1) on one
// thread, loads the host's Ruby API stand-in (sketchup.rb) and the plug-in's loader
// (eltador_loader.rb), then runs the work handed to it on that thread, which is the only one that
// may call Ruby.
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.Host;

public static unsafe class RubyVm
{
    private const string Library = "libruby-3.1.so.3.1";
    // The handlers .NET needs for its own faults (null references, arithmetic, breakpoints).
    private static readonly int[] RuntimeSignals = [4 /* SIGILL */, 7 /* SIGBUS */, 8 /* SIGFPE */, 11 /* SIGSEGV */];

    [DllImport(Library)] private static extern void ruby_init_stack(void* addr);
    [DllImport(Library)] private static extern void ruby_init();
    [DllImport(Library)] private static extern void* ruby_options(int argc, byte** argv);
    [DllImport("libc", SetLastError = true)] private static extern int sigaction(int signal, byte* action, byte* oldAction);

    private static readonly BlockingCollection<Action> Work = new();
    private static Thread? _thread;

    /// <summary>The directory of the Ruby scripts (copied beside the assembly).</summary>
    public static string ScriptDirectory => Path.Combine(AppContext.BaseDirectory, "ruby");

    /// <summary>
    /// Initialises Ruby on the calling thread. Ruby installs its own SIGSEGV, SIGBUS, SIGFPE and
    /// SIGILL handlers in ruby_init; .NET's are saved before and put back after.
    /// </summary>
    public static void Initialize()
    {
        const int sigactionSize = 256; // larger than struct sigaction on glibc (152 bytes)
        var saved = stackalloc byte[sigactionSize * RuntimeSignals.Length];
        for (var i = 0; i < RuntimeSignals.Length; i++)
        {
            sigaction(RuntimeSignals[i], null, saved + i * sigactionSize);
        }
        int stackTop;
        ruby_init_stack(&stackTop);
        ruby_init();
        // As the ruby command does: the load path and the core's own Ruby parts, without gems.
        fixed (byte* name = "sketchup\0"u8, noGems = "--disable-gems\0"u8, e = "-e\0"u8, empty = "\0"u8)
        {
            var argv = stackalloc byte*[] { name, noGems, e, empty };
            ruby_options(4, argv);
        }
        for (var i = 0; i < RuntimeSignals.Length; i++)
        {
            sigaction(RuntimeSignals[i], saved + i * sigactionSize, null);
        }
        // Work posted to this thread (by the plug-in's dispatcher, or continuations) runs in turn.
        SynchronizationContext.SetSynchronizationContext(new HostContext());
        Load("sketchup.rb");
        Load("eltador_loader.rb");
    }

    private static void Load(string file) =>
        Eltador.Ruby.RubyApi.rb_eval_string($"load {(string)Eltador.Ruby.RubyApi.rb_funcallv(Path.Combine(ScriptDirectory, file), "inspect")}");

    /// <summary>Runs the calls queued so far, without waiting for more (the host's event loop on the main thread).</summary>
    public static void RunPending()
    {
        while (Work.TryTake(out var action))
        {
            action();
        }
    }

    /// <summary>The Ruby thread's synchronisation context: what is posted to it is queued for that thread.</summary>
    private sealed class HostContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => Work.Add(() =>
        {
            // As the host does with an error of a plug-in's callback: reported, and the host goes on.
            try
            {
                d(state);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        });

        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>Runs the calls queued by Invoke on the calling thread.</summary>
    private static void RunLoop()
    {
        foreach (var action in Work.GetConsumingEnumerable())
        {
            action();
        }
    }

    /// <summary>Starts Ruby on a thread of its own (once) and runs the queued calls there.</summary>
    public static void Start()
    {
        lock (Work)
        {
            if (_thread != null)
            {
                return;
            }
            var ready = new TaskCompletionSource();
            _thread = new Thread(() =>
            {
                try
                {
                    Initialize();
                    ready.SetResult();
                }
                catch (Exception ex)
                {
                    ready.SetException(ex);
                    return;
                }
                RunLoop();
            }, 16 * 1024 * 1024) { IsBackground = true, Name = "Ruby" };
            _thread.Start();
            ready.Task.GetAwaiter().GetResult();
        }
    }

    /// <summary>Runs func on the Ruby thread and waits for its result.</summary>
    public static T Invoke<T>(Func<T> func)
    {
        Start();
        var result = new TaskCompletionSource<T>();
        Work.Add(() =>
        {
            try
            {
                result.SetResult(func());
            }
            catch (Exception ex)
            {
                result.SetException(ex);
            }
        });
        return result.Task.GetAwaiter().GetResult();
    }

    public static void Invoke(Action action) => Invoke(() => { action(); return 0; });
}
