/*
 * Shows a dialog saying an asset library directory is invalid, with title, subtitle and body built
 * from localized format strings naming the offline or custom library.
 */
namespace Eltador.Views.Assets
{
	using Avalonia;
	using Avalonia.Interactivity;
	using Eltador.AvaloniaTheme;
    using Eltador.Cad.Assets;
    using Eltador.Localization;
    using System;

    public partial class InvalidDirectoryDialog : DialogWindow
	{
		public InvalidDirectoryDialog(string directory, AssetSourceType source)
		{
			this.Directory = directory ?? throw new ArgumentNullException(nameof(directory));

			// Any other source type throws before InitializeComponent, so the dialog is never
			// built.
			var sourceName = source switch
			{
				AssetSourceType.Offline => Assets.OfflineAssetLibrary_Name,
				AssetSourceType.Custom => Assets.CustomAssetLibrary_Name,
				_ => throw new ArgumentOutOfRangeException(nameof(source)),
			};

            this.Title = string.Format(Assets.Library_AccessError_InvalidDirectory_Title, sourceName);
            this.SubTitle = string.Format(Assets.Library_AccessError_InvalidDirectory_SubTitle, sourceName);
            this.Body = string.Format(Assets.Library_AccessError_InvalidDirectory_Body, sourceName);

			this.InitializeComponent();
		}

		/// <summary>
		/// Directory is a direct property, and SetAndRaise notifies bindings. Only the constructor
		/// sets it.
		/// </summary>
		public static readonly DirectProperty<InvalidDirectoryDialog, string> DirectoryProperty =
			AvaloniaProperty.RegisterDirect<InvalidDirectoryDialog, string>(nameof(Directory), o => o.Directory);
		private string _directory;

		public string Directory
		{
			get { return this._directory; }
			private set { this.SetAndRaise(DirectoryProperty, ref this._directory, value); }
		}

		public string SubTitle { get; }
		public string Body { get; }

		/// <summary>
		/// OK closes the dialog without returning a result.
		/// </summary>
		private void OK_Click(object? sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
