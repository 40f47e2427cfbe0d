/*
 * Stand-in for a product (a host plug-in) that uses the notification center through 013's client.
 * It connects to the running service (port from the service's port file, or --port), announces
 * itself with a window handle (--window, default 4242), asks for a toast window for every toast
 * the service offers, and prints every event it receives. Its window stands at (0,0,1280,800); the
 * inbox is asked for against its notification button near the window's top right, the control a
 * user clicks, so that the inbox drops below the button. Lines typed on standard input: "inbox"
 * asks for the inbox, "quit" (or end of input) stops the product. When the service stops, it says
 * so and exits with 0; a service that does not answer (a port file left behind) ends it with 1.
 *   dotnet run --project stubs/NotificationProduct -- [--port N] [--window H] [--inbox]
 */
using System.Globalization;
using Chaos.Diagnostics;
using Chaos.Grpc.Messaging;
using Chaos.NotificationManager;
using Chaos.NotificationManager.Adapter;
using Chaos.NotificationManager.Adapter.Dto;
using Google.Protobuf.WellKnownTypes;

string? Option(string name) => args.SkipWhile(a => a != "--" + name).Skip(1).FirstOrDefault();

var port = Option("port") is { } p ? uint.Parse(p, CultureInfo.InvariantCulture) : NotificationPortFile.TryReadPort();
if (port is null)
{
    Console.Error.WriteLine($"The notification center is not running (no port in {NotificationPortFile.DefaultPath}).");
    return 1;
}

var window = long.Parse(Option("window") ?? "4242", CultureInfo.InvariantCulture);
var placement = new PlacementRect { Left = 1216, Top = 8, Right = 1248, Bottom = 40 };

await using var manager = new NotificationManager(new Uri($"http://127.0.0.1:{port}"), new LogSourceProvider().Create("Product"));
manager.NotificationsChanged += (_, e) => Console.WriteLine($"NotificationsChanged unread={e.UnreadCount} maxSeverity={e.MaxSeverity}");
manager.ToastOpened += (_, e) => Console.WriteLine($"ToastOpened window={e.TargetWindowHandle}");
manager.ToastClosed += (_, e) => Console.WriteLine($"ToastClosed window={e.TargetWindowHandle}");
manager.MainWindowRequested += (_, _) => Console.WriteLine("MainWindowRequested");
manager.MainWindowClosed += (_, _) => Console.WriteLine("MainWindowClosed");
manager.ToastReceived += async (_, e) =>
{
    Console.WriteLine($"ToastReceived id={e.Id} topic={e.Topic} severity={e.Severity}");
    try
    {
        var opened = await e.RequestToastWindowAsync(window, AnchorPoint.BottomRight, new Point { X = -16, Y = -16 }, Theme.Light);
        Console.WriteLine($"Toast window for {e.Id} opened: {opened}");
    }
    catch (IpcException error)
    {
        Console.WriteLine($"Toast window for {e.Id} not opened: {error.Message}");
    }
};
var listening = manager.ListenForEventsAsync();

try
{
    await manager.SendProductStartedEventAsync(new ClientInfo
    {
        DeviceId = Environment.MachineName,
        ProductName = ProductName.Eltador,
        ProductVersion = "1.0.0",
        ProductLanguage = "en-US",
        LicensingMode = LicensingMode.CloudLicensing,
        OperatingSystem = Chaos.NotificationManager.Adapter.Dto.OperatingSystem.Linux,
        OperatingSystemVersion = Environment.OSVersion.VersionString,
        HostName = HostName.Internal,
        HostVersion = "1.0",
        Hardware = new Value()
    });
}
catch (IpcException e)
{
    Console.Error.WriteLine($"The notification center does not answer on port {port} (is {NotificationPortFile.DefaultPath} left from a service that stopped?): {e.Message}");
    return 1;
}
Console.WriteLine($"Connected to the notification center on port {port} as window {window}.");

async Task RequestInboxAsync()
{
    try
    {
        var response = await manager.RequestMainWindowAsync(window, placement, Theme.Light);
        Console.WriteLine($"Inbox opened: {response.WindowOpened}");
    }
    catch (IpcException e)
    {
        Console.WriteLine($"Inbox not opened: {e.Message}");
    }
}

if (args.Contains("--inbox"))
    await RequestInboxAsync();

// Standard input is read as a plain stream: Console.ReadLine on a terminal would hold back the
// console writes of the event handlers until a line is typed.
var input = new StreamReader(Console.OpenStandardInput());
async Task ReadCommandsAsync()
{
    while (await input.ReadLineAsync() is { } line && line.Trim() != "quit")
        if (line.Trim() == "inbox")
            await RequestInboxAsync();
}

// Listening ends when the service closes the connection or stops.
if (await Task.WhenAny(ReadCommandsAsync(), listening) == listening)
{
    Console.WriteLine("The notification center stopped.");
    return 0;
}

await manager.SendProductStoppedEventAsync();
return 0;
