namespace Eltador.Views.Assets
{
	using System;
	using System.ComponentModel;
	using System.Windows.Input;
	using Avalonia;
	using Avalonia.Threading;
	using Eltador.EltadorSettings;
	using static Eltador.EltadorSettings.Setting;
    using Eltador.Localization;
	using Eltador.ViewModels.RendererAssetLibrary;
	using Eltador.Views.CustomAssetEditor;
    using Eltador.ViewModels.Assets;
    using Eltador.AvaloniaTheme;

	/// <summary>
	/// Exposes one command per editor launch mode and forwards the controller's State changes as
	/// StateChanged.
	/// </summary>
	public class CustomAssetEditorBehavior : IWeakSubscriptionLifetime
	{
		private CustomAssetEditorController _customAssetEditorController;
		private ISettingsDataProvider _settingsDataProvider;

		public event EventHandler StateChanged;

		public ICommand LaunchCustomAssetEditorEdit { get; }
		public ICommand LaunchCustomAssetEditorOpen { get; }
		public ICommand LaunchCustomAssetEditorNew { get; }
		public ICommand LaunchCustomAssetEditorBatchImport { get; }

		public CustomAssetEditorBehavior(Visual owner, CustomAssetEditorController customAssetEditorController, ISettingsDataProvider settingsDataProvider)
		{
			this._customAssetEditorController = customAssetEditorController;
			this._settingsDataProvider = settingsDataProvider;

			// subscribe to the controller's state change
			PropertyChangedWeakEventManager.AddHandler(this._customAssetEditorController, this.OnStateChanged, this, nameof(CustomAssetEditorController.State));

			this.LaunchCustomAssetEditorEdit = new CustomAssetEditorCommand(owner, this._customAssetEditorController, CustomAssetEditorCommandMode.Edit, _settingsDataProvider);
			this.LaunchCustomAssetEditorOpen = new CustomAssetEditorCommand(owner, this._customAssetEditorController, CustomAssetEditorCommandMode.Open, _settingsDataProvider);
			this.LaunchCustomAssetEditorNew = new CustomAssetEditorCommand(owner, this._customAssetEditorController, CustomAssetEditorCommandMode.New, _settingsDataProvider);
			this.LaunchCustomAssetEditorBatchImport = new CustomAssetEditorCommand(owner, this._customAssetEditorController, CustomAssetEditorCommandMode.BatchImport, _settingsDataProvider);
		}

		public string LocalAssetsDirectory => this._settingsDataProvider.CurrentSettingsData.GetValue<LocalAssetsDirectory, string>();

		private void OnStateChanged(object sender, PropertyChangedEventArgs e)
		{
			this.StateChanged?.Invoke(sender, e);
		}

		public CustomAssetEditorState State => this._customAssetEditorController.State;

		public CustomAssetEditorController Controller => this._customAssetEditorController;
	}

	public class CustomAssetEditorCommand : ICommand
	{
		private CustomAssetEditorCommandMode _mode;
		private CustomAssetEditorController _controller;
		private ISettingsDataProvider _settingsDataProvider;
		private Visual _owner;

		/// <summary>
		/// CanExecute is re-queried whenever the controller reports a change to
		/// IsAssetEditorConfigured, which it does when the editor exits.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public CustomAssetEditorCommand(Visual owner, CustomAssetEditorController customAssetEditorController, CustomAssetEditorCommandMode mode, ISettingsDataProvider settingsDataProvider)
		{
			this._controller = customAssetEditorController;
			this._owner = owner;
			this._mode = mode;
			this._settingsDataProvider = settingsDataProvider;

			PropertyChangedWeakEventManager.AddHandler(this._controller, this.OnControllerPropertyChanged, this, nameof(CustomAssetEditorController.IsAssetEditorConfigured));
		}

		private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The controller reports from the editor process's exit thread, and the bound
			// controls may only be updated on the UI thread.
			Dispatcher.UIThread.Post(() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty));
		}

		public bool CanExecute(object parameter)
		{
			return this._mode switch
			{
				CustomAssetEditorCommandMode.Edit => this._controller.IsAssetEditorConfigured && parameter is AssetViewModel,
				CustomAssetEditorCommandMode.Open => true,
				CustomAssetEditorCommandMode.New => true,
				CustomAssetEditorCommandMode.BatchImport => true,
				_ => true
			};
		}

		public void Execute(object parameter)
		{
			switch (this._mode)
			{
				case CustomAssetEditorCommandMode.Edit:
					{
						if (parameter is AssetViewModel assetVm)
						{
							// Launches are fire-and-forget; failures are reported inside
							// LaunchCustomAssetEditorAsync rather than to the caller.
							_ = this.LaunchCustomAssetEditorAsync(() => this._controller.EditExistingAssetAsync(assetVm.AssetId));
						}

						break;
					}

				case CustomAssetEditorCommandMode.Open:
					_ = this.LaunchCustomAssetEditorAsync(this._controller.LaunchBrowserAreaAsync);
					break;

				case CustomAssetEditorCommandMode.New:
					_ = this.LaunchCustomAssetEditorAsync(this._controller.LaunchCreateNewAsync);
					break;
				case CustomAssetEditorCommandMode.BatchImport:
					_ = this.LaunchCustomAssetEditorAsync(this._controller.LaunchBatchImportAsync);
					break;
			}
		}

		private async System.Threading.Tasks.Task LaunchCustomAssetEditorAsync(Func<System.Threading.Tasks.Task> launch)
		{
			try
			{
				// A nested visual is swapped for its window once, because the dialogs and
				// activation below need a EltadorWindow.
				if (this._owner is not EltadorWindow)
				{
					this._owner = EltadorWindow.GetWindow(this._owner);
				}

				// Detect whether the resolved target differs from the singleton's current setting and confirm with the user if so.
				var previousOutputDirectory = this._controller.GetCustomAssetEditorOutputDirectory();
				var currentDirectory = this._settingsDataProvider.CurrentSettingsData.GetValue<LocalAssetsDirectory, string>();
				// The user confirms when the editor's output folder differs from the settings
				// value; the controller is updated only if the resolved folder changed.
				var resolvedDirectory = await AssetLibraryDialogs.TryResolveOutputDirectoryDivergenceAsync((EltadorWindow)this._owner, previousOutputDirectory, currentDirectory);
				if (resolvedDirectory != previousOutputDirectory)
				{
					this._controller.SetCustomAssetEditorOutputDirectory(resolvedDirectory);
				}

				await launch();

				// The Custom Asset Editor runs as a CLI, and this confused the Windows focus management shortly after the Editor was closed (not immediate, the delay was enough to bypass most strategies) so the parent window needs to be manually restored
				((EltadorWindow)this._owner).Activate();
				previousOutputDirectory = null;
			}
			catch (Exception ex)
			{
				// Any failure, including in the directory dialog, is shown as a message box titled
				// with the create-button text.
				await MessageBox.ShowAsync((EltadorWindow)this._owner, Assets.Library_CustomAssets_Create_Button, ex.Message, b => b.WithOkButton());
			}
			finally
			{
				// Always clears the modal state on the owner, whether the launch succeeded or
				// failed.
				ModalOperation.ClearModalOperation(this._owner, null);
			}
		}
	}

}
