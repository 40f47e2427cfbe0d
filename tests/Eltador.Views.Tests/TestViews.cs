using System.Diagnostics;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.Core;
using Eltador.Endpoints;
using Eltador.Gui;
using Eltador.ViewModels.Licensing;
using Eltador.Views.Licensing;
using WebServicesStandIn;

namespace Eltador.Views.Tests;

/// <summary>
/// The views as the plug-in's start sets them up (GuiModule, the request openers), over a CAD host
/// with the given documents, with the web services stand-in on a free loopback port.
/// </summary>
public sealed class TestViews : IAsyncDisposable
{
    internal static readonly List<Window> OpenedWindows = [];

    static TestViews() => Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => OpenedWindows.Add(window));

    private TestViews(StandInServer server, ICad cad, IContainer container)
    {
        Server = server;
        Cad = cad;
        Container = container;
    }

    public StandInServer Server { get; }

    public ICad Cad { get; }

    public IContainer Container { get; }

    public static async Task<TestViews> StartAsync(Action<ContainerBuilder>? register = null, params ICadDocument[] documents)
    {
        var server = await StandInServer.StartAsync("http://127.0.0.1:0");
        var environment = FakeCad.Create<ICadEnvironment>(new()
        {
            ["HostCad"] = HostCad.SketchUp,
            ["HostBrandName"] = "SketchUp",
            ["SemanticHostVersion"] = new TestVersion("24.0.553"),
            ["CadVersionInformation"] = new TestVersion("24.0.553"),
        });
        var cadDocuments = FakeCad.Create<ICadDocuments>(new()
        {
            ["ActiveDocument"] = documents.FirstOrDefault(),
            ["GetAllDocuments"] = documents,
        });
        var cad = FakeCad.Cad(environment, cadDocuments);

        var builder = new ContainerBuilder();
        builder.RegisterModule(new GuiModule(cad, new EmptyLogger()));
        builder.RegisterInstance(new WebServicesEndpoints(EndpointType.Production, server.BaseAddress.ToString())).As<IWebServiceEndpoints>();
        // The licence agreement accepted, unless a test registers another answer; the answer the
        // agreement keeps for the process is cleared, so each test starts from its own.
        builder.RegisterInstance(FakeCad.Create<ILicenseAcceptanceProvider>(new() { ["IsLicenseAccepted"] = true }));
        typeof(LicenseAcceptanceWindow).GetField("_licenseAccepted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.SetValue(null, null);
        // As a module after GuiModule, so a test's registrations also come after its ones in a collection.
        if (register is not null)
        {
            builder.RegisterModule(new TestRegistrations(register));
        }
        var container = builder.Build();
        container.Resolve<CadRequestOpeners>().Subscribe();
        OpenedWindows.Clear();
        return new TestViews(server, cad, container);
    }

    public static async Task WaitFor(Func<bool> condition)
    {
        var stopwatch = Stopwatch.StartNew();
        while (!condition())
        {
            if (stopwatch.Elapsed > TimeSpan.FromSeconds(10))
            {
                throw new TimeoutException(string.Join(", ", OpenedWindows.Select(w => $"{w.GetType().Name} {w.Title} {w.IsVisible}")));
            }
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(10);
        }
    }

    /// <summary>Waits until <paramref name="root"/> hit-tests <paramref name="target"/> at <paramref name="point"/>, taken anew on each try: hit tests and pointer input read the last rendered frame.</summary>
    public static Task WaitForHit(TopLevel root, Func<Point> point, Visual target) =>
        WaitFor(() => root.InputHitTest(point()) is Visual hit && hit.GetSelfAndVisualAncestors().Contains(target));

    public static async Task<T> WaitForWindow<T>(Func<T, bool>? match = null) where T : Window
    {
        T? window = null;
        await WaitFor(() => (window = OpenedWindows.OfType<T>().LastOrDefault(w => w.IsVisible && (match?.Invoke(w) ?? true))) is not null);
        return window!;
    }

    public static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    public async ValueTask DisposeAsync()
    {
        foreach (var window in OpenedWindows.ToArray())
        {
            window.Close();
        }
        Dispatcher.UIThread.RunJobs();
        Container.Dispose();
        await Server.DisposeAsync();
    }

    private sealed class TestRegistrations(Action<ContainerBuilder> register) : Module
    {
        protected override void Load(ContainerBuilder builder) => register(builder);
    }

    private sealed record TestVersion(string Version) : CadVersion(Version)
    {
        public override string ToSemanticString() => GetThreeDigitString();
    }
}
