/*
 * Avalonia settings view that resolves its view model from the container and runs a proxy
 * connectivity test whenever that model's properties change. The test's outcome is shown by
 * selecting one of the idle, active, failure or success tabs. Each new test cancels the one before
 * it through the shared cancellation source field. Unchecking the system proxy fills in a default
 * address and port when these are empty.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.ViewModels.GeneralSettings;
using JetBrains.Annotations;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace Eltador.Views.GeneralSettings;

[PublicAPI]
public partial class NetworkSettings : UserControl
{
    /// <summary>
    /// Source for the test now running, or null; each run replaces it, and a run clears it only if
    /// it still holds that run's own source.
    /// </summary>
    private CancellationTokenSource? _proxyTestCancellation;

    private NetworkSettingsViewModel NetworkSettingsViewModel => (NetworkSettingsViewModel)DataContext!;

    public NetworkSettings()
    {
        DataContext = AvaloniaContext.Current.Resolve<NetworkSettingsViewModel>();

        PropertyChangedWeakEventManager.AddHandler(NetworkSettingsViewModel, NetworkSettings_OnPropertyChanged, this);

        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        _ = TestWebConnectionAsync(0);
    }

    private void NetworkSettings_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Tests only when the system proxy is used or both input texts match the view model, so an
        // entry that did not bind (for example port text "abc") cancels any test and shows the
        // idle tab.
        if (NetworkSettingsViewModel.IsUseSystemProxyEnabled ||
            (NetworkSettingsViewModel.ProxyUrlString == ProxyUrlTextBox.Text &&
             NetworkSettingsViewModel.ProxyPort.ToString() == ProxyPortNumericUpDown.Text))
        {
            // Toggling the system proxy tests at once; other edits wait 400 ms, and each further
            // edit cancels and restarts that wait.
            var autoTest = e.PropertyName == nameof(NetworkSettingsViewModel.IsUseSystemProxyEnabled);
            _ = TestWebConnectionAsync(autoTest ? 0 : 400);
        }
        else
        {
            _proxyTestCancellation?.Cancel();
            ProxyTestTabs.SelectedItem = ProxyTestIdle;
        }
    }

    private void ProxyTestTabs_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        foreach (var item in e.RemovedItems.OfType<ISelectable>())
        {
            item.IsSelected = false;
        }

        foreach (var item in e.AddedItems.OfType<ISelectable>())
        {
            item.IsSelected = true;
        }
    }

    private async Task TestWebConnectionAsync(int millisecondsDelay)
    {
        _proxyTestCancellation?.Cancel();
        // Linked to the window-closed token so that closing the window also stops the test.
        var cts = _proxyTestCancellation = CancellationTokenSource.CreateLinkedTokenSource(
            NetworkSettingsViewModel.WindowClosedTokenSource.Token);

        try
        {
            await Task.Delay(millisecondsDelay, cts.Token);
            // Checked again so a superseded run never switches the tabs.
            cts.Token.ThrowIfCancellationRequested();

            ProxyTestTabs.SelectedItem = ProxyTestActive;
            await NetworkSettingsViewModel.TestAsync(cts.Token);
            cts.Token.ThrowIfCancellationRequested();
            ProxyTestTabs.SelectedItem = NetworkSettingsViewModel.HasConnectionError ? ProxyTestFailure : ProxyTestSuccess;
        }
        finally
        {
            // Clears the field only if no newer run has replaced it.
            Interlocked.CompareExchange(ref _proxyTestCancellation, null, cts);
            cts.Dispose();
        }
    }

    private void UseSystemProxy_IsCheckedChanged(object? sender, RoutedEventArgs e)
    {
        if (((CheckBox)sender!).IsChecked is not { } isChecked)
        {
            return;
        }

        if (isChecked)
        {
            ResetProxyPortIfInvalid();
        }
        else
        {
            // With a manual proxy, an empty address becomes the loopback address and a zero port
            // becomes 8080.
            if (string.IsNullOrWhiteSpace(NetworkSettingsViewModel.ProxyUrlString))
            {
                NetworkSettingsViewModel.ProxyUrlString = IPAddress.Loopback.ToString();
            }

            if (NetworkSettingsViewModel.ProxyPort == 0)
            {
                NetworkSettingsViewModel.ProxyPort = 8080;
            }
        }
    }

    internal void ResetProxyPortIfInvalid()
    {
        // Text differs when the box holds input that never reached the view model.
        if (NetworkSettingsViewModel.ProxyPort.ToString() != ProxyPortNumericUpDown.Text)
        {
            // Restore previous port that was hidden when textbox was disabled
            ProxyPortNumericUpDown.Text = NetworkSettingsViewModel.ProxyPort.ToString();
        }
    }
}
