/*
 * Tests the general settings window, the proxy connection test, the hotkey capture helper, the
 * licence expiry notice and the renderer window settings. The UI tests start the views through
 * StartAsync, raise a CAD request with FakeCad.Raise or resolve a window, and wait for it. The
 * hotkey test needs no UI thread and is a plain Fact. Clock and Session let the expiry test fix
 * the current time and the licence's expiration date.
 */
using System.Net;
using System.Net.Sockets;
using Autofac;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.EltadorSettings;
using Eltador.License.Services;
using Eltador.Time;
using Eltador.ViewModels;
using Eltador.ViewModels.GeneralSettings;
using Eltador.Views.GeneralSettings;
using Eltador.Views.Hotkeys;
using Eltador.Views.Licensing;
using Avalonia.Controls;
using Avalonia.Layout;
using Eltador.BasicTypes;
using Eltador.Cad.RenderingSync;
using Eltador.Views.Settings.RendererWindow;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The general settings, the renderer window's settings, the hotkey capture and the licence expiry notice.</summary>
public class SettingsTests
{
    [AvaloniaFact]
    public async Task GeneralSettingsAreSavedOnCloseAndReadBackAtTheNextStart()
    {
        // A unique file name per run so the read-back sees only this run's settings.
        var file = Path.Combine(Path.GetTempPath(), $"settings-{Guid.NewGuid():N}.json");
        // Registered as itself and as ISettingsDataProvider with SingleInstance, so the window
        // writes through one provider over the temp file.
        await using var views = await StartAsync(b => b.Register(_ => new SettingsDataProvider(file)).AsSelf().As<ISettingsDataProvider>().SingleInstance());
        FakeCad.Raise(views.Cad.Settings, nameof(ICadSettings.OpenGeneralSettingsDialogRequested));
        var window = await WaitForWindow<GeneralSettingsWindow>();

        var preferences = (PreferencesSettingsViewModel)window.GetLogicalDescendants().OfType<PreferencesSettings>().Single().DataContext!;
        preferences.ShowFirstSteps.ActiveValue = false;
        // Choosing another language must flag IsRestartRequired.
        preferences.Language.Value = preferences.SupportedLanguages.Single(l => l.Name == "de");
        Assert.True(preferences.IsRestartRequired);
        window.NetworkSettingsViewModel.IsUseSystemProxyEnabled = false;
        window.NetworkSettingsViewModel.ProxyPort = 3128;
        // Changes are expected to be written when the window closes.
        window.Close();

        // A second provider reads the file from disk, so the asserted values must have been saved,
        // not just held in memory.
        var next = new SettingsDataProvider(file).CurrentSettingsData;
        Assert.False(next.GetValue<Setting.ShowFirstSteps, bool>());
        Assert.Equal("de", next.GetValue<Setting.Language, string>());
        Assert.False(next.GetValue<Setting.UseSystemProxy, bool>());
        Assert.Equal(3128, next.GetValue<Setting.ProxyPort, int>());
        File.Delete(file);
    }

    [AvaloniaFact]
    public async Task ProxyTestReportsAFailureForAnUnreachableProxy()
    {
        await using var views = await StartAsync();
        var network = views.Container.Resolve<NetworkSettingsViewModel>();
        // The connection test targets the test server, so a failure can come only from the proxy.
        network.ConnectionTestUri = views.Server.BaseAddress;
        // Binding port 0 lets the OS pick a free port. Stopping the listener right away leaves a
        // loopback port nothing listens on.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();

        // The system proxy is turned off so the manual proxy URL and port below are used.
        network.IsUseSystemProxyEnabled = false;
        network.ProxyUrlString = IPAddress.Loopback.ToString();
        network.ProxyPort = port;
        await network.TestAsync(CancellationToken.None);

        Assert.True(network.HasConnectionError);
    }

    [Fact]
    public void ForbiddenKeyWithoutModifierIsRefused()
    {
        // Escape alone is refused as a hotkey. With Control it is accepted and returned as a
        // KeyStroke of Control plus Escape.
        var helper = new HotKeySelectionHelper();
        helper.UpdateHotKey(new KeyEventArgs { PhysicalKey = PhysicalKey.Escape, KeyModifiers = KeyModifiers.None });
        Assert.False(helper.HasFullHotKey);

        helper.UpdateHotKey(new KeyEventArgs { PhysicalKey = PhysicalKey.Escape, KeyModifiers = KeyModifiers.Control });
        Assert.True(helper.HasFullHotKey);
        Assert.Equal(new KeyStroke(KeyModifiers.Control, PhysicalKey.Escape), helper.GetActiveHotKey());
    }

    [AvaloniaFact]
    public async Task ExpiryNoticeShowsOnlyWithinFourteenDaysAndOnce()
    {
        await using var views = await StartAsync();
        // A settable clock so the days left are counted from a known now.
        var clock = new Clock { UtcNow = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc) };
        var shown = 0;
        // The window factory counts how many notices are built.
        var checker = new LicenseExpirationChecker(new ProjectSettings(), clock, () =>
        {
            shown++;
            return views.Container.Resolve<LicensingWindow>();
        }, views.Container.Resolve<Common.Dispatching.IDispatcher>());
        var owner = new EltadorWindow();
        owner.Show();

        // 20 days left is outside the 14-day range, so no notice may be built.
        checker.CheckLicenseExpiration(owner, new Session(clock.UtcNow.AddDays(20)));
        await WaitFor(() => true);
        Assert.Equal(0, shown);

        // 10 days left is inside the range, so the notice opens. The 1-day check after it must not
        // build a second one.
        checker.CheckLicenseExpiration(owner, new Session(clock.UtcNow.AddDays(10)));
        await WaitForWindow<LicensingWindow>();
        checker.CheckLicenseExpiration(owner, new Session(clock.UtcNow.AddDays(1)));
        Assert.Equal(1, shown);
    }

    [AvaloniaFact]
    public async Task TheWindowSettingsPlaceTheOverlayAnchorsAndKeepCustomisingBehindTheLicence()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        await WaitForWindow<RendererWindow>();
        // Discarded rather than awaited; the test waits for the window itself.
        _ = views.Container.Resolve<SingleInstanceWindowManager<EltadorWindowSettings>>().ShowAsync();
        var settings = await WaitForWindow<EltadorWindowSettings>();
        var anchors = new List<RadioButton>();
        // Distinct drops a button reached twice in the logical tree. The wait ends at nine anchor
        // buttons tagged with an AnchorPoint.
        await WaitFor(() => (anchors = settings.GetLogicalDescendants().OfType<RadioButton>().Where(b => b.Tag is AnchorPoint).Distinct().ToList()).Count == 9);
        // RunJobs runs queued UI work so alignments and bindings are current before they are
        // checked.
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();

        // Each of the nine buttons has its own horizontal and vertical alignment pair.
        Assert.Equal(9, anchors.Select(b => (b.HorizontalAlignment, b.VerticalAlignment)).Distinct().Count());
        var bottomLeft = anchors.Single(b => (b.HorizontalAlignment, b.VerticalAlignment) == (HorizontalAlignment.Left, VerticalAlignment.Bottom));
        // Checking the bottom-left button stores AnchorPoint.BottomLeft, as an int, in
        // CustomUiOverlayAnchor.
        bottomLeft.IsChecked = true;
        Assert.Equal((int)AnchorPoint.BottomLeft, settings.CustomizationSettingsViewModel.CustomUiOverlayAnchor.ActiveValue);
        // The licence-server stand-in refuses: no commercial licence, no customising.
        Assert.False(settings.CustomizationSettingsViewModel.CustomizationEnabled);
    }

    /// <summary>
    /// A clock whose UtcNow the test sets.
    /// </summary>
    private sealed class Clock : IDateTimeProvider
    {
        public DateTime UtcNow { get; set; }
    }

    /// <summary>
    /// A valid trial session whose licence expires at the given date. Only that date differs
    /// between the expiry checks.
    /// </summary>
    private sealed class Session(DateTime expiration) : IProductSession
    {
        public ProductId ProductId => ProductId.Eltador;
        public ProductSessionState State => ProductSessionState.Valid;
        public ChaosLicenseError Error => ChaosLicenseError.Authorized;
        public ProductLicense? License { get; } = new() { IsTrial = true, ExpirationDate = expiration };
        public void Dispose() { }
    }
}
