/*
 * Builds a settings view whose view model comes from the shared container, binds it as the data
 * context, and moves focus to the scroll viewer when the location search box loses focus.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance
{
    public partial class BuildingPerformanceSettings : UserControl
    {
        private readonly BuildingPerformanceSettingsViewModel _viewModel;

        public BuildingPerformanceSettings()
        {
            AvaloniaContext.Current.Resolve(out _viewModel);

            // Set before the markup loads, so its bindings find the view model as they are
            // created.
            DataContext = _viewModel;

            InitializeComponent();
        }

        private void LocationSearchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ScrollViewer.Focus();
        }
    }
}
