using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Eltador.BasicTypes;
using Eltador.FileSystem;
using Eltador.Localization;
using Eltador.ViewModels.Settings.Visual;

namespace Eltador.Views.Settings.Visual
{
	/// <summary>
	/// Represents a settings view for capture mode
	/// </summary>
	public partial class CaptureSettings : UserControl
	{
		private readonly IFileSystemProvider _fileSystemProvider;

		public static IEnumerable<ScreenshotResolution> ScreenshotResolutions => System.Enum.GetValues<ScreenshotResolution>();

		public static IEnumerable<BitrateMode> BitrateModes => System.Enum.GetValues<BitrateMode>();

		/// <summary>
		/// Fixed list of frame rates offered; the combo box only selects values in this list.
		/// </summary>
		public static IEnumerable<uint> RecordFramesPerSecondValues => [24u, 25u, 30u, 60u, 120u];

		public static IEnumerable<PanoramaResolution> PanoramaResolutionValues => System.Enum.GetValues<PanoramaResolution>();

		public CaptureSettings()
		{
			// Resolved before InitializeComponent, so the folder picker handler always has a
			// provider once the XAML is loaded.
			AvaloniaContext.Current.Resolve(out _fileSystemProvider);
			InitializeComponent();
		}

		/// <inheritdoc/>
		protected override void OnUnloaded( RoutedEventArgs e )
		{
			base.OnUnloaded( e );

			if ( DataContext is CaptureSettingsViewModel viewModel )
			{
				// Rewrites the text boxes from the view model's active values on unload, so text
				// that never reached the view model is not left showing.
				ScreenshotResolutionX.Text = viewModel.ScreenshotResolutionX.ActiveValue.ToString();
				ScreenshotResolutionY.Text = viewModel.ScreenshotResolutionY.ActiveValue.ToString();
			}
		}

		private void Capture_OnSelectDefaultFolder( object sender, RoutedEventArgs e )
		{
			e.Handled = true; // Ensure we do not show the label settings as well

			// Fire-and-forget: the returned task is not awaited, so any exception after the first
			// await is not observed by this handler.
			Capture_OnSelectDefaultFolderAsync();
		}

		private async Task Capture_OnSelectDefaultFolderAsync()
		{
			// Assumes the DataContext is a CaptureSettingsViewModel; any other type throws here.
			var viewModel = (CaptureSettingsViewModel)DataContext;

			// Fall back to the default folder if the stored one is not set or missing, so "OpenFolderPickerAsync" doesn't open an invalid folder
			string lastPath = viewModel.ScreenshotAutoFolder.SerializedValue;
			if ( string.IsNullOrEmpty( lastPath ) || !_fileSystemProvider.DirectoryExists( lastPath ) )
			{
				lastPath = CaptureSettingsViewModel.ScreenshotAutoDefaultFolder;
			}

			// Open folder picker
			var storageProvider = ( (TopLevel)VisualRoot ).StorageProvider;
			var folderPickerOptions = new FolderPickerOpenOptions { Title = Commands.ImageRendering_OutputDir_Title, SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync( lastPath ), AllowMultiple = false };
			var selectedFolder = await storageProvider.OpenFolderPickerAsync( folderPickerOptions );

			// Only one folder can be selected; apply it only if the user picked one
			if ( selectedFolder.Count == 1 )
			{
				// TryGetLocalPath may return null for a folder with no local path, and that null
				// is stored as is.
				viewModel.ScreenshotAutoFolder.SerializedValue = selectedFolder[0].TryGetLocalPath();
			}
		}
	}
}
