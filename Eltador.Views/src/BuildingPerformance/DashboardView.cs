/*
 * Code-behind for a dashboard control that takes its services and view model from the Avalonia
 * container and enables each of four energy-type radio buttons only when the latest analysis gave
 * nonzero data for that type. Analysis completion comes through a weak handler tied to the current
 * mode's subscription lifetime and is posted to the UI thread. Clicking the active energy button a
 * second time clears the selection.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Eltador.BuildingPerformance;
using Eltador.ViewModels;
using Eltador.ViewModels.BuildingPerformance;
using System;
using Eltador.AvaloniaTheme;
using Avalonia.Interactivity;

namespace Eltador.Views.BuildingPerformance
{
    public partial class DashboardView : UserControl
    {
        private static readonly String InactiveValueText = "-";

        private readonly SingleInstanceWindowManager<FeedbackWindow> _feedbackWindow;
        private readonly DashboardViewModel _viewModel;

        public DashboardView()
        {
            _feedbackWindow = AvaloniaContext.Current.Resolve<SingleInstanceWindowManager<FeedbackWindow>>();
            var buildingPerformanceEngine =  AvaloniaContext.Current.Resolve<IBuildingPerformanceEngine>();
            var applicationState = AvaloniaContext.Current.Resolve<IApplicationState>();

            DataContext = _viewModel = AvaloniaContext.Current.Resolve<DashboardViewModel>();
            InitializeComponent();

            // The handler is bound to the current mode's subscription lifetime, and the last
            // lambda is how it removes itself from the engine.
            buildingPerformanceEngine.AnalysisCompleted += WeakEventHandler.Build<BuildingPerformanceAnalysisCompletedEventArgs>(
                OnAnalysisCompleted,
                applicationState.CurrentModeSubscriptionLifetime,
                handler => buildingPerformanceEngine.AnalysisCompleted -= handler);

            this.InstallHyperlinkButtonUriNavigation();
        }

        private void OnAnalysisCompleted(
            Object sender,
            BuildingPerformanceAnalysisCompletedEventArgs e)
        {
            // The engine event may be raised off the UI thread, so the button updates are posted
            // to the dispatcher.
            Dispatcher.UIThread.Post(() =>
            {
                // A button is disabled when the visualizator reports zero data for its energy
                // type.
                PeakLoadsHeatingButton.IsEnabled = !_viewModel.Visualizator.IsEnergyTypeDataZero(RoomEnergyType.HeatingPeakLoad);
                PeakLoadsCoolingButton.IsEnabled = !_viewModel.Visualizator.IsEnergyTypeDataZero(RoomEnergyType.CoolingPeakLoad);
                AnnualEnergyHeatingButton.IsEnabled = !_viewModel.Visualizator.IsEnergyTypeDataZero(RoomEnergyType.AnnualHeating);
                AnnualEnergyCoolingButton.IsEnabled = !_viewModel.Visualizator.IsEnergyTypeDataZero(RoomEnergyType.AnnualCooling);
            });
        }

        void SupportButton_Clicked(
            Object sender,
            RoutedEventArgs e)
        {
            _feedbackWindow.ShowAsync();
        }
		void RadioButton_Clicked(
            Object sender,
            RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton)
            {
                if (radioButton.Tag is RoomEnergyType energyType)
                {
                    // For example, clicking Heating while Cooling is active switches to Heating,
                    // and clicking Heating again sets the type to null and unchecks the button,
                    // which a radio button would not do by itself.
                    if (_viewModel.Visualizator.ActiveEnergyType != energyType)
                    {
                        _viewModel.Visualizator.ActiveEnergyType = energyType;
                    }
                    else
                    {
                        _viewModel.Visualizator.ActiveEnergyType = null;
                        radioButton.IsChecked = false;
                    }
                }
            }
        }
    }
}
