using Autofac;
using Avalonia;
using Avalonia.Threading;
using Eltador.Cad;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.Remote;
using Eltador.Core.Logging;

namespace Eltador.Gui;

/// <summary>
/// The UI in the CAD host's process: Avalonia runs on a thread of its own, where the container with
/// the views is built (AvaloniaContext keeps its resolve stack on that thread) and the plug-in's
/// requests are answered.
/// </summary>
public sealed class GuiHost : IDisposable
{
    private readonly ICad _cad;
    private readonly ILogger _logger;
    private readonly ICadCustomObjects? _customObjects;
    private readonly RemoteCadConsumer? _consumer;
    private readonly CancellationTokenSource _stop = new();
    private readonly TaskCompletionSource _ready = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly Thread _thread;

    private GuiHost(ICad cad, ILogger logger, ICadCustomObjects? customObjects, RemoteCadConsumer? consumer)
    {
        _cad = cad;
        _logger = logger;
        _customObjects = customObjects;
        _consumer = consumer;
        _thread = new Thread(Run) { IsBackground = true, Name = "Avalonia UI" };
    }

    public IContainer Container { get; private set; } = null!;

    /// <summary>Whether windows can be shown: on Linux an X display must be named.</summary>
    public static bool HasDisplay => !OperatingSystem.IsLinux() || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));

    /// <summary>Starts the UI thread and returns once the views answer the plug-in's requests.</summary>
    public static GuiHost Start(ICad cad, ILogger logger, ICadCustomObjects? customObjects = null, RemoteCadConsumer? consumer = null)
    {
        var host = new GuiHost(cad, logger, customObjects, consumer);
        host._thread.Start();
        host._ready.Task.GetAwaiter().GetResult();
        return host;
    }

    private void Run()
    {
        try
        {
            AppBuilder.Configure<GuiApplication>().UsePlatformDetect().SetupWithoutStarting();
            var builder = new ContainerBuilder();
            builder.RegisterModule(new GuiModule(_cad, _logger, _customObjects, _consumer));
            Container = builder.Build();
            Container.Resolve<CadRequestOpeners>().Subscribe();
            _ready.SetResult();
        }
        catch (Exception ex)
        {
            _ready.SetException(ex);
            return;
        }
        Dispatcher.UIThread.MainLoop(_stop.Token);
        Container.Dispose();
    }

    public void Dispose()
    {
        _stop.Cancel();
        if (Thread.CurrentThread != _thread)
        {
            _thread.Join(TimeSpan.FromSeconds(5));
        }
    }
}
