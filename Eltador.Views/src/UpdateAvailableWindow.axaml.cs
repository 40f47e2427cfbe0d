/*
 * Shows the update details held in the container as a dialog, and closes it with the user's choice
 * (download, skip this version, or remind later), stored in Result.
 */
using Autofac;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Versioning.Dto;

namespace Eltador.Views
{
	public partial class UpdateAvailableWindow : DialogWindow
	{
		public UpdateAvailableWindow()
		{
			// Set before InitializeComponent so the markup's bindings see the update data when it
			// loads.
			DataContext = AvaloniaContext.Current.Resolve<UpdateDataResponse>();
			InitializeComponent();
		}

		public enum DialogResult
		{
			Download,
			SkipVersion,
			RemindLater
		}

		/// <summary>
		/// Stays null if the window is closed without pressing one of the three buttons.
		/// </summary>
		public DialogResult? Result { get; private set; }

		private void Install_Click(object sender, RoutedEventArgs e)
		{
			CloseDialog(DialogResult.Download);
		}

		private void Later_Click(object sender, RoutedEventArgs e)
		{
			CloseDialog(DialogResult.RemindLater);
		}

		private void Skip_Click(object sender, RoutedEventArgs e)
		{
			CloseDialog(DialogResult.SkipVersion);
		}

		private void CloseDialog(DialogResult result)
		{
			Result = result;
			// Result is set before closing so it can be read once the dialog closes.
			Close(result);
		}
	}
}
