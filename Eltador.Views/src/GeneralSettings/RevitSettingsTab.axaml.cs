/*
 * Avalonia settings tab whose view model comes from the application's Autofac container.
 */
using Autofac;
using Avalonia.Controls;
using Eltador.ViewModels.GeneralSettings;

namespace Eltador.Views.GeneralSettings
{
	public partial class RevitSettingsTab : UserControl
	{
		public RevitSettingsTab()
		{
			// Assigned before InitializeComponent so bindings built while loading the markup
			// already see this view model.
			DataContext = AvaloniaContext.Current.Resolve<RevitSettingsViewModel>();
			InitializeComponent();
		}
	}
}
