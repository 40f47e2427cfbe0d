/*
 * Hosts the building performance panel: it pulls its services from the Avalonia context, binds the
 * report export command, and weakly subscribes to engine, state and view model events. Every
 * subscription ends with the current mode's subscription lifetime. Handlers post toasts and
 * control changes to the UI thread. Analysis completion, error and cancellation all end in
 * OnAnalysisFinished, which hides onboarding, leaves the settings tab and requeries commands.
 * Report export asks for settings in a dialog, then runs the export service under a cancellable
 * progress overlay and reports the outcome with a toast.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.BuildingPerformance;
using Eltador.Cad;
using Eltador.Localization;
using Eltador.Progress;
using ProgressInfo = Eltador.Progress.ProgressInfo;
using Eltador.ViewModels;
using Eltador.ViewModels.BuildingPerformance;
using static Eltador.Localization.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

public partial class BuildingPerformancePanel : UserControl
{
    public ThermalComfortPanelViewModel ThermalComfortPanelViewModel => _thermalComfortPanelViewModel;

    /// <summary>
    /// Routed through the panel's command bindings; it is enabled only when the engine holds a
    /// result and no analysis is running.
    /// </summary>
    public static readonly RoutedCommand ExportReportCommand = new ("ExportReport");

    public BuildingPerformancePanel()
    {
        // Services are resolved first because the command binding and every subscription below
        // dereference these fields.
        AvaloniaContext.Current.Resolve(out _viewModel);
        AvaloniaContext.Current.Resolve(out IApplicationState applicationState);
        AvaloniaContext.Current.Resolve(out _settingsViewModel);
        AvaloniaContext.Current.Resolve(out _roomVisualizator);
        AvaloniaContext.Current.Resolve(out _engine);
        AvaloniaContext.Current.Resolve(out _buildingPerformanceState);
        AvaloniaContext.Current.Resolve(out ICadEnvironment cad);
        AvaloniaContext.Current.Resolve(out _thermalComfortPanelViewModel);
        AvaloniaContext.Current.Resolve(out _toastNotificationService);
        AvaloniaContext.Current.Resolve(out _reportExportDialogFactory);
        AvaloniaContext.Current.Resolve(out _reportExportService);
        AvaloniaContext.Current.Resolve(out _rendererProgressWindowOverlay);
        AvaloniaContext.Current.Resolve(out _roomDetectionHandler);

        // Binding on this control makes ExportReportCommand raised inside the panel reach the two
        // handlers here.
        RoutedCommand.GetCommandBindings(this).Add(new CommandBinding(ExportReportCommand, ExportReportCommand_Executed, ExportReportCommand_CanExecute));

        DataContext = _viewModel;

        // Each subscription pairs a handler with an unsubscribe lambda and the mode lifetime, so
        // the handlers are detached when that lifetime ends. Cancellation goes straight to
        // OnAnalysisFinished, so it shows no toast.
        _engine.AnalysisStarted += WeakEventHandler.Build(OnAnalysisStarted, applicationState.CurrentModeSubscriptionLifetime, h => _engine.AnalysisStarted -= h);
        _engine.RoomsDetected += WeakEventHandler.Build<BuildingPerformanceRoomDetectionEventArgs>(OnRoomsDetected, applicationState.CurrentModeSubscriptionLifetime, h => _engine.RoomsDetected -= h);
        _engine.AnalysisCompleted += WeakEventHandler.Build<BuildingPerformanceAnalysisCompletedEventArgs>(OnAnalysisCompleted, applicationState.CurrentModeSubscriptionLifetime, h => _engine.AnalysisCompleted -= h);
        _engine.AnalysisError += WeakEventHandler.Build<BuildingPerformanceAnalysisErrorEventArgs>(OnAnalysisError, applicationState.CurrentModeSubscriptionLifetime, h => _engine.AnalysisError -= h);
        _engine.AnalysisCanceled += WeakEventHandler.Build(OnAnalysisFinished, applicationState.CurrentModeSubscriptionLifetime, h => _engine.AnalysisCanceled -= h);
        _thermalComfortPanelViewModel.BulkRoomTypeAssignmentEnabled += WeakEventHandler.Build(BulkRoomTypeAssignmentEnabled, applicationState.CurrentModeSubscriptionLifetime, handler => _thermalComfortPanelViewModel.BulkRoomTypeAssignmentEnabled -= handler);
        _thermalComfortPanelViewModel.RoomTypeChanged += WeakEventHandler.Build(RoomTypeChanged, applicationState.CurrentModeSubscriptionLifetime, handler => _thermalComfortPanelViewModel.RoomTypeChanged -= handler);

        // Must run before the next lines, which use named controls that InitializeComponent
        // creates.
        InitializeComponent();

        RequestTrialButton.NavigateUri = new Uri(ExternalLinks.ImpactRequestTrial(cad.HostCad));
        PurchaseLicenseButton.NavigateUri = new Uri(ExternalLinks.ImpactPurchaseLicense(cad.HostCad));
        this.InstallHyperlinkButtonUriNavigation();

        // Leaving the current GUI mode stops any running analysis and license session via
        // OnGuiModeChanging.
        applicationState.GuiModeChanging += WeakEventHandler.Build<GuiModeChangingEventArgs>(OnGuiModeChanging, applicationState.CurrentModeSubscriptionLifetime, h => applicationState.GuiModeChanging -= h);

        // Only changes to Versions trigger a command requery; other state property changes are
        // ignored here.
        PropertyChangedWeakEventManager.AddHandler(_buildingPerformanceState, (_, _) => OnAnalysisChanged(), applicationState.CurrentModeSubscriptionLifetime, nameof(BuildingPerformanceState.Versions));
        _buildingPerformanceState.ProjectGeometryOrMaterialsChanged += WeakEventHandler.Build(OnProjectGeometryOrMaterialsChanged, applicationState.CurrentModeSubscriptionLifetime, handler => _buildingPerformanceState.ProjectGeometryOrMaterialsChanged -= handler);

        // Both property names are passed as the filter; the handler itself acts only on
        // AllRoomTypesAssigned.
        PropertyChangedWeakEventManager.AddHandler(_thermalComfortPanelViewModel, OnThermalComfortPanelViewModel_PropertyChanged, applicationState.CurrentModeSubscriptionLifetime,
            nameof(ThermalComfortPanelViewModel.AllRoomTypesAssigned),
            nameof(ThermalComfortPanelViewModel.AnalysisResultState));
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Fire-and-forget: the returned task is discarded and OnLoaded does not wait for settings
        // to load.
        _ = StartOnboardingAsync();
    }

    private void OnThermalComfortPanelViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ThermalComfortPanelViewModel.AllRoomTypesAssigned))
        {
            OnAnalysisChanged();
        }
    }

    private void OnAnalysisChanged()
    {
        // When called off the UI thread, the method queues itself on the UI thread and returns, so
        // the requery always runs there.
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.InvokeAsync(OnAnalysisChanged);
            return;
        }

        RoutedCommand.InvalidateRequerySuggested();
    }

    private void OnProjectGeometryOrMaterialsChanged(object sender, EventArgs e)
    {
        // Posted to the UI thread so the toast is created there regardless of which thread raised
        // the event.
        Dispatcher.UIThread.Post(() =>
        {
            _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this),
                Localization.BuildingPerformance.ThermalComfort_AnalysisInvalidated_Toast_Text,
                Localization.BuildingPerformance.ThermalComfort_AnalysisInvalidated_Toast_Title,
                icon: ToastControl.WarningIcon.Theme);
        });
    }

    private async Task StartOnboardingAsync()
    {
        // Onboarding appears only once settings have loaded and none could be read; with valid
        // settings the panel stays hidden.
        await _settingsViewModel.LoadTask;

        if (!_settingsViewModel.TryGetSettings(out var settings))
        {
            Dispatcher.UIThread.Post(() => { ImpactOnboardingPanelWrapper.IsVisible = true; });
        }
    }

    private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is TabControl tc)
        {
            // On entering the settings tab, ForceHideError is cleared. On leaving it while a
            // renovation error message is shown, ForceHideError is set. Leaving it with no error
            // message leaves the flag unchanged.
            bool isSelected = ReferenceEquals(tc.SelectedItem, BuildingPerformanceSettingsTab);

            if (isSelected)
            {
                _settingsViewModel.ForceHideError = false;
            }

            if (!isSelected && _settingsViewModel.ShowLastRenovationErrorMessage)
            {
                _settingsViewModel.ForceHideError = true;
            }

            // The thermal comfort tab gets the modus title; every other tab gets the energy
            // performance analysis title.
            _viewModel.Title = ReferenceEquals(tc.SelectedItem, TCPanelTab) ? ThermalComfort_ModusTitle : ThermalComfort_EnergyPerformanceAnalysis_Title;

            OnAnalysisChanged();
        }
    }

    private void OnGuiModeChanging(object sender, GuiModeChangingEventArgs e)
    {
        // Cancels the analysis and license session, then turns room visualization off only if it
        // is currently on.
        _engine.CancelAnalysis();
        _viewModel.CancelLicenseSession();

        if (_roomVisualizator.IsEnabled)
        {
            _roomVisualizator.DisableVisualization();
        }
    }

    private void OnAnalysisStarted(object sender, EventArgs e)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // Checked inside the posted action, so it reads the assignment state when the UI
            // thread runs it, not when the event was raised.
            if (!_thermalComfortPanelViewModel.AllRoomTypesAssigned)
            {
                _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this), ThermalComfort_MissingRoomTypes_Toast_Text, icon: ToastControl.WarningIcon.Theme);
            }

            RoutedCommand.InvalidateRequerySuggested();
        });
    }

    private void OnRoomsDetected(object sender, BuildingPerformanceRoomDetectionEventArgs e)
    {
        // The shared state flag is cleared before posting, so the toast appears once for the life
        // of that state object, not once per detection.
        if (_buildingPerformanceState.IsFirstRoomDetection)
        {
            _buildingPerformanceState.IsFirstRoomDetection = false;

            Dispatcher.UIThread.Post(() =>
            {
                _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this), ThermalComfort_RoomsDetected_Toast_Text,
                    icon: ToastControl.WarningIcon.Theme);
            });
        }
    }

    private void OnAnalysisError(object sender, EventArgs e)
    {
        Dispatcher.UIThread.Post(() =>
        {
            _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this), ThermalComfort_AnalysisError_Toast_Text,
                icon: ToastControl.WarningIcon.Theme);
        });

        // The error toast is queued before the finishing work, so both run on the UI thread in
        // that order.
        OnAnalysisFinished(sender, e);
    }

    private void OnAnalysisCompleted(object sender, EventArgs e)
    {
        // Same once-only pattern as room detection, keyed on IsFirstAnalysis in the shared state.
        if (_buildingPerformanceState.IsFirstAnalysis)
        {
            _buildingPerformanceState.IsFirstAnalysis = false;

            Dispatcher.UIThread.Post(() =>
            {
                _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this), ThermalComfort_AnalysisComplete_Toast_Text,
                    icon: ToastControl.WarningIcon.Theme);
            });
        }

        OnAnalysisFinished(sender, e);
    }

    private void OnAnalysisFinished(object sender, EventArgs e)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // Closes any open onboarding popups before hiding their wrapper panel.
            ImpactOnboardingInstance.ClosePopups();
            ImpactOnboardingPanelWrapper.IsVisible = false;

            // Moves the user off the settings tab to the dashboard so the results are visible;
            // other tab selections stay as they are.
            if (ReferenceEquals(ContentTabControl.SelectedItem, BuildingPerformanceSettingsTab))
            {
                ContentTabControl.SelectedItem = DashBoardViewTab;
            }

            RoutedCommand.InvalidateRequerySuggested(); // for ExportReportCommand
        });
    }

    private void RoomTypeChanged(object sender, EventArgs e)
    {
        // Shown once: the state flag is set on the calling thread before the toast is queued.
        if (!_buildingPerformanceState.RoomTypeChangedNotificationShown)
        {
            _buildingPerformanceState.RoomTypeChangedNotificationShown = true;
            Dispatcher.UIThread.Post(() =>
            {
                _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this), ThermalComfort_RoomTypesChanged_Toast_Text,
                    ThermalComfort_RoomTypesChanged_Toast_Title,
                    icon: ToastControl.WarningIcon.Theme);
            });
        }
    }

    private void BulkRoomTypeAssignmentEnabled(object sender, EventArgs e)
    {
        // The hint toast appears only when AssignRoomTypeCommand can run right now.
        if (_thermalComfortPanelViewModel.AssignRoomTypeCommand.CanExecute(null))
        {
            Dispatcher.UIThread.Post(() =>
            {
                _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this), ThermalComfort_BulkRoomTypeAssignment_Toast_Text,
                    icon: ToastControl.WarningIcon.Theme);
            });
        }
    }

    private void ExportReportCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // For example, LastResult set and IsAnalysisInProgress false gives true; a null LastResult
        // disables export even when no analysis is running.
        e.CanExecute = _engine.LastResult != null && !_thermalComfortPanelViewModel.IsAnalysisInProgress;
    }

    private void ExportReportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // Fire-and-forget: exceptions inside ExportReportAsync are handled there, not by the
        // command infrastructure.
        _ = ExportReportAsync();
    }

    private async Task ExportReportAsync()
    {
        // The factory builds a new dialog each time; a null result means the user closed it
        // without choosing settings.
        ReportExportSettings? reportExportSettings = await _reportExportDialogFactory().ShowDialog<ReportExportSettings?>(EltadorWindow.GetWindow(this));

        if (reportExportSettings == null)
        {
            return;
        }

        // The source is disposed when the method exits. Handing it to progressInfo lets the
        // overlay request cancellation through cts.Token.
        using var cts = new System.Threading.CancellationTokenSource();

        var progressInfo = new ProgressInfo();
        progressInfo.SetCancellationTokenSource(cts);

        progressInfo.SetIndeterminate(ReportExport_Progress_Title, ReportExport_Progress_Text);

        _rendererProgressWindowOverlay.ShowProgress(progressInfo);

        try
        {
            try
            {
                await _reportExportService.ExportAsync(reportExportSettings, _roomDetectionHandler, progressInfo, cts.Token);

                // A report type other than Summary or Detailed throws ArgumentException. The bare
                // catch below catches it and shows the error toast, even though the export itself
                // succeeded.
                switch (reportExportSettings.ReportType)
                {
                    case ReportType.Summary:
                        _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this),
                            ReportExport_SuccessToast_Summary_Text,
                            icon: ToastControl.SuccessIcon.Theme);
                        break;

                    case ReportType.Detailed:
                        _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this),
                            ReportExport_SuccessToast_Detailed_Text,
                            icon: ToastControl.SuccessIcon.Theme);
                        break;

                    default:
                        throw new ArgumentException("Unknown Report Type", nameof(reportExportSettings.ReportType));
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is silent: no toast, but the finally block still completes the
                // progress and requeries.
                return;
            }
            catch
            {
                // Any other failure, including the unknown report type above, shows a single
                // generic error toast.
                _toastNotificationService.ShowToast(EltadorWindow.GetWindow(this),
                    ReportExport_ErrorToast_Text,
                    ReportExport_ErrorToast_Title,
                    icon: ToastControl.ErrorIcon.Theme);
            }
        }
        finally
        {
            // Runs on success, failure and cancellation alike, so the overlay's progress is always
            // completed and export is re-enabled.
            progressInfo.Complete();

            RoutedCommand.InvalidateRequerySuggested();
        }
    }
}
