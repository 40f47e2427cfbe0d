/*
 * Hosts the Avalonia application that shows notification windows owned by a native target window,
 * which is given by its handle, and positioned against it. RunAvaloniaApp starts the desktop
 * lifetime and, once setup completes, builds a child Autofac scope from the caller's core
 * services. It runs the caller's work on a background task and shuts the UI down when that work
 * ends. DisplayNotificationAsync and ShowInbox each open a per-call scope, resolve a window from
 * it and complete only when that window closes. WindowPlacement computes screen positions from the
 * target's client rectangle and DPI, and installs native event hooks so each window follows the
 * target's moves and closes when the target is destroyed. A reset of the notification provider
 * closes every open window.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.Versioning;
using Autofac;
using Autofac.Builder;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using PopupPositioning = Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Logging;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Chaos.Diagnostics;
using Chaos.Eris.Avalonia;
using Chaos.NotificationManager.Interop;
using Chaos.NotificationManager.ViewModels;

namespace Chaos.NotificationManager;

/// <summary>
/// Keeps its own Autofac container for views and view models, separate from the caller's service
/// scope built in RunAvaloniaApp; GuiSharedServicesModule links the two.
/// </summary>
public class NotificationApp : Application
{
    /// <summary>
    /// Root module of the app's own container; it registers only the view and view model modules.
    /// </summary>
    protected class AppModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule<ViewsModule>();
            builder.RegisterModule<ViewModelsModule>();
        }
    }

    /// <summary>
    /// Casts without a check, so it requires the running Avalonia application to be this class.
    /// </summary>
    public static NotificationApp Current
        => (NotificationApp)Avalonia.Application.Current!;

    /// <summary>
    /// Assigned during AfterSetup in RunAvaloniaApp and null before then.
    /// </summary>
    public Uri SettingsUri { get; private set; } = null!;

    /// <summary>
    /// Key for the Uri registration the caller must supply; Autofac matches keys by equality, and a
    /// plain object compares by reference, so callers must use this exact instance.
    /// </summary>
    public static object SettingsUriServiceKey { get; } = new object();

    /// <summary>
    /// Lets a second ShowInbox call close the inbox that is already open; the window's Closed
    /// handler sets it back to null.
    /// </summary>
    private InboxWindow? _inboxWindow;

    /// <summary>
    /// Captures the target handle, anchor and offset for one notification so its position can be
    /// recomputed whenever the target moves or the window resizes.
    /// </summary>
    private readonly struct NotificationPosition(
        long targetWindowHandle, PopupPositioning.PopupAnchor anchor, Point offset)
    {
        /// <summary>
        /// Modal windows are centred on the target and ignore anchor and offset, while other
        /// notification windows use the anchored toast position. The result is null when the window
        /// has no frame size yet or the target position cannot be computed.
        /// </summary>
        public PixelPoint? GetPosition(NotificationWindow window)
            => window switch
            {
                ModalNotificationWindow => window.FrameSize is { } size
                    ? WindowPlacement.GetModalPosition(targetWindowHandle, size)
                    : null,

                NotificationWindow when window.FrameSize is { } size =>
                    WindowPlacement.GetToastPosition(targetWindowHandle, anchor, offset, size),

                _ => null
            };

        /// <summary>
        /// Passes this struct by value, so the hooks keep their own copy of the anchor data.
        /// </summary>
        public void PinToTarget(NotificationWindow toast)
            => WindowPlacement.PinToParentWindow(targetWindowHandle, toast, this);
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<NotificationApp>()
            .UsePlatformDetect()
            .WithInterFont();

    /// <summary>
    /// Blocks the calling thread for the life of the UI and returns Avalonia's exit code. runAsync
    /// receives the child scope and a token that is cancelled when the lifetime exits. When
    /// runAsync finishes, whether or not it succeeds, the UI shuts down, and any exception it threw
    /// is rethrown here after the message loop ends.
    /// </summary>
    public static int RunAvaloniaApp(
        string[] args, AppBuilder appBuilder,
        ILifetimeScope coreServices,
        Action<ContainerBuilder> configureServices,
        Func<IComponentContext, CancellationToken, Task> runAsync)
    {
        using var cancellationTokenSource = new CancellationTokenSource();
        // Assigned inside AfterSetup; it stays null if setup never ran, which the finally block
        // allows for.
        ILifetimeScope? appLifetime = null;

        try
        {
            // Stays completed unless AfterSetup starts the work, so the wait after the message
            // loop never blocks on a task that was never started.
            var runTask = Task.CompletedTask;

            var exitCode = appBuilder.With(new MacOSPlatformOptions
                {
                    ShowInDock = false,
                    DisableNativeMenus = true
                })
                .AfterSetup(async builder =>
                {
                    // The async lambda becomes an async void callback: code before the first await
                    // runs during setup, and the rest resumes on the captured context.
                    var app = (NotificationApp)builder.Instance!;

                    var avaloniaLifetime = (IControlledApplicationLifetime)app.ApplicationLifetime!;

                    // Child of the caller's core scope, so the caller's registrations and those
                    // added by configureServices are visible here.
                    appLifetime = coreServices.BeginLifetimeScope(cb =>
                    {
                        configureServices(cb);

                        // Registered after configureServices so that, since Autofac's last
                        // registration wins, this INotificationProvider overrides any the caller
                        // made.
                        cb.RegisterModule(new GuiSharedServicesModule(app.AutofacLifetimeScope));
                    });

                    // Routes Avalonia's internal logging through the caller's log sources.
                    Logger.Sink = new AvaloniaLogger(appLifetime.Resolve<ILogSourceProvider>());

                    // Throws if the caller registered no Uri under SettingsUriServiceKey.
                    app.SettingsUri = appLifetime.ResolveKeyed<Uri>(SettingsUriServiceKey);

                    var notificationProvider = appLifetime.Resolve<INotificationProvider>();

                    // Subscribed here and removed on exit, so a provider that outlives the UI
                    // stops calling into the app.
                    notificationProvider.NotificationsReset += app.OnNotificationsReset;

                    avaloniaLifetime.Exit += (_, _) =>
                        notificationProvider.NotificationsReset -= app.OnNotificationsReset;

                    // Runs on the thread pool so long work cannot block the UI; if the token is
                    // already cancelled, the task is cancelled without running.
                    runTask = Task.Run(() => runAsync(appLifetime, cancellationTokenSource.Token),
                        cancellationTokenSource.Token);

                    // SuppressThrowing lets shutdown go ahead even when runAsync faults or is
                    // cancelled; the fault is surfaced later through runTask, after the loop
                    // returns.
                    await runTask.ConfigureAwait(
                        ConfigureAwaitOptions.ContinueOnCapturedContext | ConfigureAwaitOptions.SuppressThrowing);

                    // Because the shutdown mode is explicit, closing windows never ends the app,
                    // while the end of runAsync does.
                    avaloniaLifetime.Shutdown();
                })
                .StartWithClassicDesktopLifetime(args,
                    lifetime =>
                    {
                        // Notifications open and close while runAsync keeps working, so closing
                        // the last window must not end the app.
                        lifetime.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                        lifetime.Exit += (_, _) => cancellationTokenSource.Cancel();
                    });

            // Rethrows any exception or cancellation from runAsync on the calling thread, after
            // the message loop has returned.
            runTask.GetAwaiter().GetResult();

            return exitCode;
        }
        finally
        {
            // Disposes the child scope synchronously once the UI is gone; the externally owned
            // provider is left to the app's container.
            if (appLifetime is not null)
                appLifetime.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// The provider is built by the app's container but receives its storage and logger from the
    /// caller's scope.
    /// </summary>
    private class GuiSharedServicesModule(IComponentContext guiContext) : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Created on first request and shared for the child scope's life; ExternallyOwned
            // keeps the child scope from disposing an object the app container created.
            builder.Register(c => guiContext.Resolve<INotificationProvider>(
                    TypedParameter.From(c.Resolve<INotificationStorage>()),
                    TypedParameter.From(c.Resolve<ILogSourceProvider>().Create(nameof(INotificationProvider))))
                )
                .SingleInstance().ExternallyOwned();
        }
    }

    /// <summary>
    /// The app's own container, disposed by OnExit.
    /// </summary>
    protected internal ILifetimeScope AutofacLifetimeScope { get; protected set; }

    internal static readonly Product AvaloniaDesignerProduct = new("Avalonia Designer", CultureInfo.CurrentCulture);

    /// <summary>
    /// The container is built in the constructor, so it exists before XAML loads and before
    /// GuiSharedServicesModule uses it during AfterSetup.
    /// </summary>
    public NotificationApp()
    {
        Name = "Chaos Notification Center";

        // Configure DI
        {
            var builder = new ContainerBuilder();

            builder.RegisterModule<AppModule>();

            AutofacLifetimeScope = builder.Build();
        }
    }

    public override void Initialize()
        => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// OnExit is hooked only under a controlled lifetime; under other lifetimes this method never
    /// arranges for the container to be disposed.
    /// </summary>
    public override void OnFrameworkInitializationCompleted()
    {
        base.OnFrameworkInitializationCompleted();

        if (ApplicationLifetime is IControlledApplicationLifetime lifetime)
            lifetime.Exit += OnExit;
    }

    /// <summary>
    /// Runs synchronously on the UI thread, so the raiser of the event waits until every window has
    /// been asked to close. Each close also completes that window's pending display task through
    /// its closing handler.
    /// </summary>
    private void OnNotificationsReset(object? sender, EventArgs e)
        => Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
            {
                // ToArray so we don't modify collection while iterating
                foreach (var window in lifetime.Windows.ToArray())
                    window.Close();
            }
        });

    /// <summary>
    /// Disposing the container also disposes the disposable components it created.
    /// </summary>
    protected virtual void OnExit(object? sender, ControlledApplicationLifetimeExitEventArgs e)
        => AutofacLifetimeScope.Dispose();

    /// <summary>
    /// Placement helpers over the Windows API; all positions are in physical screen pixels.
    /// </summary>
    private static class WindowPlacement
    {
        /// <summary>
        /// Holds strong references to the delegates handed to native code, so they cannot be
        /// collected while a hook can still call them.
        /// </summary>
        private static readonly HashSet<object> ActiveNativeHooks = [];

        /// <summary>
        /// Handles recently reported as destroyed, checked by IsWindowValid so a new notification
        /// is never attached to a target that is already gone. It is concurrent because the hook
        /// writes to it and a delayed task removes entries.
        /// </summary>
        internal static readonly ConcurrentDictionary<nint, bool> DestroyedParentHwnds = new();

        /// <summary>
        /// Makes the target the owner through GWLP_HWNDPARENT, which keeps the notification above
        /// the target, and then raises it. A zero handle leaves the window unowned.
        /// </summary>
        public static void SetParentWindow(long windowHandle, Window window)
        {
            if (windowHandle == 0)
                return;

            // The platform handle exists only for a shown window, which is why ShowAndPlace calls
            // this after Show.
            var hwnd = window.TryGetPlatformHandle()!.Handle;

            Win32.SetWindowLongPtr(hwnd, Win32.GWL.GWLP_HWNDPARENT, windowHandle);

            Win32.BringWindowToTop(hwnd);
        }

        /// <summary>
        /// Hands focus back to the target when a notification that had focus closes.
        /// </summary>
        public static void ActivateWindow(long windowHandle)
        {
            if (windowHandle == 0)
                return;

            Win32.SetActiveWindow((nint)windowHandle);
        }

        /// <summary>
        /// Centres a window of the given size in the target's client area. Example: client rect
        /// 0,0,800,600 at 96 DPI and a 400x200 frame give client point 200,200, which
        /// ClientToScreen then converts to screen coordinates.
        /// </summary>
        public static PixelPoint? GetModalPosition(long windowHandle, Size size)
        {
            if (windowHandle == 0)
                return null;

            // FrameSize is in device-independent units and the client rect is in physical pixels,
            // so the size is scaled to the target's DPI first.
            var scaledSize = ScaleToScreen(windowHandle, size);

            var rect = default(Win32.RECT);

            if (Win32.GetClientRect((nint)windowHandle, ref rect))
            {
                var point = new Win32.POINT
                {
                    X = rect.Left + (rect.Right - rect.Left - (int)scaledSize.Width) / 2,
                    Y = rect.Top + (rect.Bottom - rect.Top - (int)scaledSize.Height) / 2
                };

                if (Win32.ClientToScreen((nint)windowHandle, ref point))
                    return new PixelPoint(point.X, point.Y);
            }

            return null;
        }

        /// <summary>
        /// Places the toast so that its corner matching the anchor sits on the anchor point.
        /// </summary>
        public static PixelPoint? GetToastPosition(
            long windowHandle, PopupPositioning.PopupAnchor anchor, Point offset, Size toastSize)
        {
            static PixelPoint ToastPosition(PopupPositioning.PopupAnchor anchor,
                PixelPoint loc, Size scaledSize)
            {
                // Right anchors shift the toast left by its width so it grows inward. Example:
                // anchor x 1000 and scaled width 300 give x 700.
                var x = anchor is PopupPositioning.PopupAnchor.TopRight or PopupPositioning.PopupAnchor.BottomRight
                    ? loc.X - (int)scaledSize.Width
                    : loc.X;

                var y = anchor switch
                {
                    // expand upwards for toasts anchored to a bottom corner
                    PopupPositioning.PopupAnchor.BottomLeft or PopupPositioning.PopupAnchor.BottomRight =>
                        loc.Y - (int)scaledSize.Height,
                    _ => loc.Y
                };

                return new PixelPoint(x, y);
            }

            if (windowHandle == 0)
                return null;

            // Null when either the client rect or the screen conversion fails.
            if (GetAnchorPointLocation(windowHandle, anchor, offset) is not { } anchorPoint)
                return null;

            return ToastPosition(anchor, anchorPoint, ScaleToScreen(windowHandle, toastSize));
        }

        /// <summary>
        /// The offset is added to the chosen corner of the client rect, so negative offsets move
        /// inward from the right or bottom edges. An anchor other than the four corners throws.
        /// </summary>
        [SupportedOSPlatform("windows")]
        private static PixelPoint? GetAnchorPointLocation(
            long windowHandle, PopupPositioning.PopupAnchor anchor, Point offset)
        {
            var partnerRect = default(Win32.RECT);

            if (Win32.GetClientRect((nint)windowHandle, ref partnerRect))
            {
                var point = anchor switch
                {
                    PopupPositioning.PopupAnchor.TopLeft => new Win32.POINT
                    {
                        X = (int)(partnerRect.Left + offset.X),
                        Y = (int)(partnerRect.Top + offset.Y)
                    },
                    PopupPositioning.PopupAnchor.TopRight => new Win32.POINT
                    {
                        X = (int)(partnerRect.Right + offset.X),
                        Y = (int)(partnerRect.Top + offset.Y)
                    },
                    PopupPositioning.PopupAnchor.BottomLeft => new Win32.POINT
                    {
                        X = (int)(partnerRect.Left + offset.X),
                        Y = (int)(partnerRect.Bottom + offset.Y)
                    },
                    PopupPositioning.PopupAnchor.BottomRight => new Win32.POINT
                    {
                        X = (int)(partnerRect.Right + offset.X),
                        Y = (int)(partnerRect.Bottom + offset.Y)
                    },
                    _ => throw new ArgumentOutOfRangeException(nameof(anchor))
                };

                if (Win32.ClientToScreen((nint)windowHandle, ref point))
                    return new PixelPoint(point.X, point.Y);
            }

            return null;
        }

        /// <summary>
        /// A DPI of 96 gives ratio 1.0; at 144 DPI a 300x100 size becomes 450x150.
        /// </summary>
        [SupportedOSPlatform("windows")]
        private static Size ScaleToScreen(long windowHandle, Size size)
        {
            var dpiRatio = Win32.GetDpiForWindow((nint)windowHandle) / 96d;

            return new Size(size.Width * dpiRatio, size.Height * dpiRatio);
        }

        /// <summary>
        /// Only the given point is tested, so a window whose point is on a screen can still extend
        /// past that screen's edge.
        /// </summary>
        internal static PixelPoint ClampToScreen(Window w, PixelPoint position, PixelPoint basePosition)
            => w.Screens.ScreenFromPoint(position) is not null
                ? position
                : basePosition;

        /// <summary>
        /// Keeps a notification aligned with its target until the notification closes. It hooks
        /// location changes and object destruction on the target's thread, filters events to the
        /// target handle, and repositions on the UI thread. modalOffset carries any clamp
        /// adjustment or user drag, so later moves preserve it.
        /// </summary>
        public static void PinToParentWindow(
            long windowHandle, NotificationWindow window, NotificationPosition position)
        {
            var parentHwnd = (nint)windowHandle;
            nint parentWinEventHook;
            nint destroyWinEventHook;
            PixelPoint modalOffset = default;
            PixelPoint? expectedPosition = default;

            // keep the native callbacks rooted while the hooks are installed
            Win32.WinEventProc parentHook = OnParentEvent;
            Win32.WinEventProc destroyHook = OnParentDestroyed;
            ActiveNativeHooks.Add(parentHook);
            ActiveNativeHooks.Add(destroyHook);

            uint processId = 0;
            // The hooks are scoped to the target's process and thread, so events from other
            // windows on that thread still arrive and are filtered by handle.
            var parentWindowThreadId = Win32.GetWindowThreadProcessId(parentHwnd, ref processId);

            // Out-of-context callbacks run in this process on the thread that installed the hook,
            // here the UI thread, which must pump messages for them to arrive.
            parentWinEventHook = Win32.SetWinEventHook(
                Win32.WindowEvents.EVENT_OBJECT_LOCATIONCHANGE, Win32.WindowEvents.EVENT_OBJECT_LOCATIONCHANGE,
                nint.Zero, parentHook, processId, parentWindowThreadId,
                Win32.SetWinEventHookFlags.WINEVENT_OUTOFCONTEXT);

            destroyWinEventHook = Win32.SetWinEventHook(
                Win32.WindowEvents.EVENT_OBJECT_DESTROY, Win32.WindowEvents.EVENT_OBJECT_DESTROY,
                nint.Zero, destroyHook, processId, parentWindowThreadId,
                Win32.SetWinEventHookFlags.WINEVENT_OUTOFCONTEXT);

            // Example: intended position 100,100 with offset 20,0 gives 120,100; if no screen
            // contains that point, the window goes to 100,100 and the offset resets to 0,0.
            void Reposition()
            {
                var intendedPosition = position.GetPosition(window);

                if (intendedPosition is not { } ip)
                    return;

                // track where the toast actually is, including its previous clamp and manual drags
                var actualPosition = new PixelPoint(ip.X + modalOffset.X, ip.Y + modalOffset.Y);

                // fall back to the intended position when the offset one is off screen,
                // compensating with the offset so the next move stays aligned
                var clampedPosition = ClampToScreen(window, actualPosition, ip);

                modalOffset = new PixelPoint(clampedPosition.X - ip.X, clampedPosition.Y - ip.Y);

                window.Position = clampedPosition;
                // Recorded so OnPositionChanged can tell this programmatic move from a user drag.
                expectedPosition = clampedPosition;
            }

            void OnParentEvent(nint hWinEventHook, Win32.WindowEvents windowEvent,
                nint hWnd, int idObject, int idChild,
                int dwEventThread, int dwmsEventTime)
            {
                // not the right window
                if (hWnd != parentHwnd)
                    return;

                // reposition on the UI thread
                Avalonia.Threading.Dispatcher.UIThread.Post(Reposition);
            }

            // Marks the target as destroyed for five seconds, after which IsWindowValid relies on
            // IsWindow alone. It then closes the notification, and OnClosed removes both hooks.
            void OnParentDestroyed(nint hWinEventHook, Win32.WindowEvents windowEvent,
                nint hWnd, int idObject, int idChild,
                int dwEventThread, int dwmsEventTime)
            {
                // not the right window
                if (hWnd != parentHwnd)
                    return;

                // not a primary event
                if (idObject != 0)
                    return;

                // record the handle so other windows can see it was deleted
                DestroyedParentHwnds[parentHwnd] = true;

                // forget the handle again after a delay
                Task.Delay(TimeSpan.FromSeconds(5))
                    .ContinueWith(_ => DestroyedParentHwnds.TryRemove(parentHwnd, out var _));

                // fire Action on UI thread inside the window or it will not work
                Avalonia.Threading.Dispatcher.UIThread.Post(window.Close);
            }

            // The frame size changes as content lays out, which moves both the anchored corner and
            // the modal centre.
            void OnSizeChanged(object? sender, SizeChangedEventArgs e)
                => Reposition();

            // Unhooking stops callbacks for a closed window, and removing the delegates lets them
            // be collected.
            void OnClosed(object? sender, EventArgs _)
            {
                Win32.UnhookWinEvent(parentWinEventHook);
                Win32.UnhookWinEvent(destroyWinEventHook);

                ActiveNativeHooks.Remove(parentHook);
                ActiveNativeHooks.Remove(destroyHook);
            }

            // Example: with intended position 500,300, a drag to 540,320 sets the offset to 40,20,
            // and later target moves keep that distance.
            void OnPositionChanged(object? sender, PixelPointEventArgs e)
            {
                // ignore the move that was made by repositioning
                if (expectedPosition == e.Point)
                {
                    expectedPosition = null;
                    return;
                }

                // calculate the (user-moved) offset from the intended position
                if (position.GetPosition(window) is { } intendedPosition)
                {
                    modalOffset = new PixelPoint(
                        e.Point.X - intendedPosition.X, e.Point.Y - intendedPosition.Y);
                }

                // Cleared either way, so a stale value cannot hide a later user move that lands on
                // the same point.
                expectedPosition = null;
            }

            window.SizeChanged += OnSizeChanged;

            // modal windows can be moved manually too
            if (window is ModalNotificationWindow)
                window.PositionChanged += OnPositionChanged;

            window.Closed += OnClosed;
        }
    }

    /// <summary>
    /// Displays the inbox window at the bottom-right of the target screen, closing any inbox
    /// that is already open, and completes once the window is closed.
    /// </summary>
    public async Task ShowInbox(Product product,
        ThemeVariant theme, PixelRect targetScreenRect, Action<IComponentContext>? onOpened = null)
    {
        // Closing the old inbox completes its earlier ShowInbox call, which disposes that call's
        // scope.
        _inboxWindow?.Close();

        // A per-call scope supplies product and theme to the inbox; ExternallyOwned keeps it from
        // disposing the caller's objects.
        var scope = AutofacLifetimeScope.BeginLifetimeScope(cb =>
        {
            cb.RegisterInstance(product).ExternallyOwned();
            cb.RegisterInstance(theme).ExternallyOwned();

            // Single instance only within this scope, so each call gets a fresh window.
            cb.RegisterType<InboxWindow>()
                .SingleInstance();
        });

        try
        {
            var inboxWindow = _inboxWindow = scope.Resolve<InboxWindow>();

            var tcs = new TaskCompletionSource();

            // Subscribed before Show, so closing at any point completes the task.
            inboxWindow.Closed += (_, _) =>
            {
                _inboxWindow = null;

                tcs.SetResult();
            };

            inboxWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // Subtracts the window width, converted to pixels with the window's scaling, from the
            // screen's bottom-right corner. Example: width 400 at scaling 1.5 is 600 pixels, so
            // 1920,1080 becomes 1320,1080.
            inboxWindow.Position = targetScreenRect.BottomRight
                                   - PixelPoint.FromPoint(new Point(inboxWindow.Width, 0), inboxWindow.DesktopScaling);

            inboxWindow.Show();

            // Receives the scope so the caller can resolve inbox services while the window is
            // open.
            onOpened?.Invoke(scope);

            await tcs.Task;
        }
        finally
        {
            // Runs only after the window closes, or on failure, releasing everything this call's
            // scope created.
            scope?.Dispose();
        }
    }

    /// <summary>
    /// Displays a notification as either a toast or a modal window, depending on its presentation.
    /// </summary>
    public async Task DisplayNotificationAsync(Product product, Notification notification, ThemeVariant theme,
        long targetWindowHandle, PopupPositioning.PopupAnchor anchor, Point offset,
        Action<Window>? onOpened = null)
    {
        var position = new NotificationPosition(targetWindowHandle, anchor, offset);

        // Other display kinds complete at once without showing anything.
        await (notification.Presentation.Display switch
        {
            NotificationDisplay.Toast => ShowWindowAsync<ToastWindow>(
                product, notification, theme, targetWindowHandle, position, onOpened),
            NotificationDisplay.Modal => ShowWindowAsync<ModalNotificationWindow>(
                product, notification, theme, targetWindowHandle, position, onOpened),
            _ => Task.CompletedTask
        });
    }

    /// <summary>
    /// Resolves the window in a per-call scope on the UI thread and completes when that window, or
    /// the snooze confirmation that replaces it, begins an uncancelled close.
    /// </summary>
    private async Task ShowWindowAsync<TWindow>(Product product, Notification notification, ThemeVariant theme,
        long targetWindowHandle, NotificationPosition position, Action<TWindow>? onOpened)
        where TWindow : NotificationWindow
    {
        // An invalid target throws before anything is shown, which faults the awaited UI-thread
        // call. Then shows, because the frame size and platform handle exist only for a shown
        // window, and moves it; when no position can be computed the window stays centred on
        // screen.
        void ShowAndPlace(NotificationWindow w)
        {
            if (!IsWindowValid(targetWindowHandle))
                throw new InvalidOperationException("Invalid target window handle");

            w.Measure(Size.Infinity);
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            w.Show();

            if (position.GetPosition(w) is { } point)
            {
                w.WindowStartupLocation = WindowStartupLocation.Manual;
                w.Position = point;
            }

            WindowPlacement.SetParentWindow(targetWindowHandle, w);

            position.PinToTarget(w);
        }

        var scope = AutofacLifetimeScope.BeginLifetimeScope(cb =>
        {
            cb.RegisterInstance(product).ExternallyOwned();
            cb.RegisterInstance(theme).ExternallyOwned();
            cb.RegisterInstance(notification).ExternallyOwned();
        });

        try
        {
            var tcs = new TaskCompletionSource();

            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                var w = scope.Resolve<TWindow>();

                // Registered on the window, so a snooze raised from its content reaches OnSnoozed.
                w.AddHandler(ToastWindow.SnoozedEvent, OnSnoozed);
                w.Closing += OnWindowClosing;

                ShowAndPlace(w);

                onOpened?.Invoke(w);

                // The local functions below close over w, scope and tcs.
                return;

                // Detaches the closing handler first, so closing the snoozed window does not
                // complete the task; the confirmation window takes over that role. Focus moves to
                // the confirmation only if the notification had it.
                void OnSnoozed(object? sender, SnoozedEventArgs e)
                {
                    w.Closing -= OnWindowClosing;

                    var nw = scope.Resolve<SnoozeConfirmWindow>(
                        TypedParameter.From(e.DueTimeDescription));

                    nw.Closing += OnWindowClosing;

                    ShowAndPlace(nw);

                    if (w.IsActive)
                        nw.Activate();

                    w.Close();
                }

                // A cancelled close keeps both the window and the pending task. Otherwise the
                // handler drops the snooze handler, returns focus to the target if this window had
                // it, and completes the display task.
                void OnWindowClosing(object? sender, WindowClosingEventArgs e)
                {
                    if (e.Cancel)
                        return;

                    w.RemoveHandler(ToastWindow.SnoozedEvent, OnSnoozed);

                    // Close doesn't necesserily activate the window behind
                    if (sender is Window { IsActive: true } window)
                        WindowPlacement.ActivateWindow(targetWindowHandle);

                    tcs.SetResult();
                }
            });

            // Completes on close, not when the UI-thread call returns.
            await tcs.Task;
        }
        finally
        {
            scope?.Dispose();
        }
    }

    /// <summary>
    /// False for zero, for handles the destroy hook recorded within the last five seconds, and for
    /// handles IsWindow rejects.
    /// </summary>
    public static bool IsWindowValid(long windowHandle)
    {
        if (windowHandle == 0)
            return false;

        if (WindowPlacement.DestroyedParentHwnds.ContainsKey((nint)windowHandle))
            return false;

        return Win32.IsWindow((nint)windowHandle);
    }

    /// <summary>
    /// Lets design-time previews resolve services from the app container; throws outside design
    /// mode.
    /// </summary>
    internal static T AvaloniaDesignerResolve<T>() where T : notnull
    {
        if (!Design.IsDesignMode)
            throw new InvalidOperationException("For use only by the Avalonia Designer");

        return Current.AutofacLifetimeScope.Resolve<T>();
    }
}
