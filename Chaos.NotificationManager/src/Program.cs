/*
 * Picks one of two startup paths: an interactive launch that only shows a dialog, or the service
 * path. The service path builds an Autofac container from the core and diagnostic modules and
 * hooks exception logging to its logger. It then passes the container, ConfigureServices and
 * RunServerAsync to NotificationApp.RunAvaloniaApp. The container is disposed only after
 * RunAvaloniaApp returns or throws, so it stays alive for the whole run.
 */
using System.Reflection;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Autofac;
using Chaos.Accounts;
using Chaos.Accounts.Services;
using Chaos.Diagnostics;
using Chaos.NotificationManager.Adapter;
using Chaos.NotificationManager.Interop;
using Chaos.NotificationManager.Server;
using Chaos.WebServices.Endpoints;
using Microsoft.Extensions.Hosting.WindowsServices;

namespace Chaos.NotificationManager;

internal static class Program
{
    /// <summary>
    /// Both properties use the null-forgiving operator, so reading one throws
    /// NullReferenceException if the assembly lacks that attribute.
    /// </summary>
    private static string Title => Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>()!.Title;

    private static string Version => Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()!.InformationalVersion;

    [STAThread]
    public static async Task<int> Main(string[] args)
    {
        // The dialog path needs all three conditions. The --runService flag must be absent,
        // matched case-insensitively so "--RUNSERVICE" also counts. The process must not be a
        // Windows service. A console window must exist, meaning the handle is nonzero.
        if (args.Contains("--runService", StringComparer.InvariantCultureIgnoreCase) == false
            && WindowsServiceHelpers.IsWindowsService() == false
            && Win32.GetConsoleWindow() != 0)
        {
            return NotificationApp.BuildAvaloniaApp()
                .StartWithClassicDesktopLifetime(args, l =>
                {
                    // Closing the dialog ends the Avalonia app, and its exit code becomes Main's
                    // return value.
                    l.ShutdownMode = ShutdownMode.OnMainWindowClose;

                    l.Startup += delegate
                    {
                        l.MainWindow = new NonServiceStartErrorDialog
                        {
                            Title = Title
                        };
                    };
                });
        }

        var builder = new ContainerBuilder();
        builder.RegisterModule<CoreModule>();
        builder.RegisterModule<DiagnosticModule>();
        IContainer container = builder.Build();

        await using (container.ConfigureAwait(false))
        {
            ILogSource<NotificationApp> appLogger = container.Resolve<ILogSourceProvider>().Create<NotificationApp>();
            appLogger.Log(LogLevel.Information, $"Starting {Title} {Version} on {RuntimeInformation.OSDescription}");

            // Cancellations are left out of first-chance logging, so expected
            // OperationCanceledExceptions do not flood the debug log.
            TaskScheduler.UnobservedTaskException += (_, e) => appLogger.Error(e.Exception, "Unobserved Task Exception");
            AppDomain.CurrentDomain.FirstChanceException += (_, e) =>
            {
                if (e.Exception is OperationCanceledException == false)
                {
                    appLogger.Debug(e.Exception, "First chance exception");
                }
            };

            try
            {
                return NotificationApp.RunAvaloniaApp(
                    args,
                    NotificationApp.BuildAvaloniaApp(),
                    container,
                    ConfigureServices,
                    RunServerAsync);
            }
            catch (Exception e)
            {
                appLogger.Critical(e);
                // Rethrowing keeps the original stack, and the container is still disposed on the
                // way out.
                throw;
            }
        }
    }

    internal static void ConfigureServices(ContainerBuilder services)
    {
        services.RegisterModule<UlaModule>();
        services.RegisterModule<IntegrationModule>();

        services.RegisterType<ChaosAccountProvider>().As<IChaosAccountProvider>().SingleInstance();

        services.RegisterType<LocalNotificationStorage>().As<INotificationStorage>().SingleInstance();
        services.RegisterType<ProductManager>().SingleInstance();
        // Autofac's default lifetime applies to this registration, so the lambda runs again on
        // each resolve and reads IEnvironments each time.
        services.Register(c => NotificationSettingsWebServiceOptions.UseNotificationSettingsEndpoint(c.Resolve<IEnvironments>()).Uri)
            .Keyed<Uri>(NotificationApp.SettingsUriServiceKey);
    }

    /// <summary>
    /// The linked source fires on either the host token or SIGTERM, so either one ends the wait
    /// below.
    /// </summary>
    internal static async Task RunServerAsync(IComponentContext services, CancellationToken cancellationToken)
    {
        using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(
            cancellationToken,
            PosixSignals.SigTerm);

        INotificationServer server = services.Resolve<INotificationServer>();
        // Resolve it. Just to create it
        services.Resolve<ProductManager>();
        // Make sure it get's instantiated
        services.Resolve<IChaosAccountManager>();

        // If StartAsync throws, the try is never entered, so StopAsync runs only for a server that
        // started.
        uint notificationPort = await server.StartAsync(cts.Token).ConfigureAwait(false);
        try
        {
            await using IAsyncDisposable portFile = await NotificationPortFile.CreateAsync(notificationPort);
            await server.WaitForShutdownAsync(cts.Token).ConfigureAwait(false);
        }
        finally
        {
            // CancellationToken.None lets the stop finish even though cts is usually already
            // cancelled here. The port file is disposed before this call, because its scope closes
            // first.
            await server.StopAsync(CancellationToken.None).ConfigureAwait(false);
        }
    }
}
