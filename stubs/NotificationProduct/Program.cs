/*
 * Stand-in for a product (a host plug-in) that uses the notification center through 013's client.
 * It connects to the running service (port from the service's port file, or --port), announces
 * itself with a window handle (--window, default 4242) and a placement rect, asks for a toast
 * window for every toast the service offers, and prints every event it receives. Lines typed on
 * standard input: "inbox" asks for the inbox, "quit" (or end of input) stops the product.
 *   dotnet run --project stubs/NotificationProduct -- [--port N] [--window H] [--inbox]
 */
using System.Globalization;
using Chaos.Diagnostics;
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
var placement = new PlacementRect { Left = 0, Top = 0, Right = 1280, Bottom = 800 };

await using var manager = new NotificationManager(new Uri($"http://127.0.0.1:{port}"), new LogSourceProvider().Create("Product"));
manager.NotificationsChanged += (_, e) => Console.WriteLine($"NotificationsChanged unread={e.UnreadCount} maxSeverity={e.MaxSeverity}");
manager.ToastOpened += (_, e) => Console.WriteLine($"ToastOpened window={e.TargetWindowHandle}");
manager.ToastClosed += (_, e) => Console.WriteLine($"ToastClosed window={e.TargetWindowHandle}");
manager.MainWindowRequested += (_, _) => Console.WriteLine("MainWindowRequested");
manager.MainWindowClosed += (_, _) => Console.WriteLine("MainWindowClosed");
manager.ToastReceived += async (_, e) =>
{
    Console.WriteLine($"ToastReceived id={e.Id} topic={e.Topic} severity={e.Severity}");
    var opened = await e.RequestToastWindowAsync(window, AnchorPoint.BottomRight, new Point { X = -16, Y = -16 }, Theme.Light);
    Console.WriteLine($"Toast window for {e.Id} opened: {opened}");
};
var listening = manager.ListenForEventsAsync();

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
Console.WriteLine($"Connected to the notification center on port {port} as window {window}.");

async Task RequestInboxAsync()
{
    var response = await manager.RequestMainWindowAsync(window, placement, Theme.Light);
    Console.WriteLine($"Inbox opened: {response.WindowOpened}");
}

if (args.Contains("--inbox"))
    await RequestInboxAsync();

// Standard input is read as a plain stream: Console.ReadLine on a terminal would hold back the
// console writes of the event handlers until a line is typed.
using var input = new StreamReader(Console.OpenStandardInput());
while (await input.ReadLineAsync() is { } line && line.Trim() != "quit" && !listening.IsCompleted)
    if (line.Trim() == "inbox")
        await RequestInboxAsync();

await manager.SendProductStoppedEventAsync();
return 0;
