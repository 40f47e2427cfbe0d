/*
 * Code-behind for the general settings window, which resolves its services from the container
 * rather than taking them as constructor arguments. It appends tab items from an extra provider
 * after the tabs declared in markup. The whole window is disabled while an API capture is
 * starting, running or starting a session. On close it cancels the network view model's token and
 * then saves the general and network settings.
 */
using System;
using System.Threading;
using Autofac;
using Avalonia.Controls;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using Eltador.Localization;
using Eltador.ViewModels.GeneralSettings;
using Eltador.ViewModels.Renderer;

namespace Eltador.Views.GeneralSettings
{
    public partial class GeneralSettingsWindow : EltadorWindow
    {
        private readonly ISettingsDataProvider _settingsDataProvider;
        private readonly IApiCaptureState _apiCaptureState;
        /// <summary>
        /// Passed to the network settings view model and cancelled when the window closes, so its
        /// pending work can stop.
        /// </summary>
        private readonly CancellationTokenSource _windowCloseCancellationTokenSource;
        public NetworkSettingsViewModel NetworkSettingsViewModel { get; }

        /// <summary>
        /// With error set to true, calling this constructor from code fails to compile, which
        /// pushes creation through container resolution.
        /// </summary>
        [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
        public GeneralSettingsWindow()
        {
            _windowCloseCancellationTokenSource = new CancellationTokenSource();

            AvaloniaContext.Current.Resolve(out _settingsDataProvider);
            AvaloniaContext.Current.Resolve(out _apiCaptureState);
            // The handler is registered weakly and filtered to the State property, so the capture
            // state object does not keep a closed window alive.
            PropertyChangedWeakEventManager.AddHandler(_apiCaptureState, ApiCaptureState_OnPropertyChanged, this,
                                                       new[] { nameof(IApiCaptureState.State) });

            InitializeComponent();

            // This must follow InitializeComponent, because the control and its DataContext exist
            // only after the markup loads; the cast throws if the DataContext is some other type.
            NetworkSettingsViewModel = (NetworkSettingsViewModel)NetworkSettingsControl.DataContext!;
            NetworkSettingsViewModel.SetToken(_windowCloseCancellationTokenSource);

            AdditionalSettingsProvider additionalSettingsProvider = AvaloniaContext.Current
                                                                                    .Resolve<AdditionalSettingsProvider>();

            foreach (TabItem tabItem in additionalSettingsProvider.CreateTabItems(SettingsTabs))
            {
                SettingsTabs.Items.Add(tabItem);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Cancel comes before Dispose, because cancelling a disposed source throws.
            _windowCloseCancellationTokenSource.Cancel();
            _windowCloseCancellationTokenSource.Dispose();

            base.OnClosed(e);

            _settingsDataProvider.SaveGeneralSettings();
            // The port is reset before the network view model saves, so an invalid port value is
            // replaced first.
            NetworkSettingsControl.ResetProxyPortIfInvalid();
            NetworkSettingsViewModel.Save();
        }

        private void ApiCaptureState_OnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Computed when the event fires, for example Running gives true and the window is
            // disabled.
            var captureProcessIsLockingSettings = _apiCaptureState.State is CaptureStates.Starting or CaptureStates.Running
                                                      or CaptureStates.SessionStarting;

            // The event may be raised off the UI thread, so setting IsEnabled is marshalled onto
            // it.
            Dispatcher.UIThread.InvokeAsync(() => IsEnabled = !captureProcessIsLockingSettings);
        }

        public void ShowNetworkSettings()
        {
            SettingsTabs.SelectedItem = NetworkSettingsTab;
        }
    }
}
