/*
 * Lets the user pick a cloud panorama to be replaced by the source panorama, then runs the
 * replacement with progress feedback. The search text filters two lists. The project list is
 * sorted alpha-numerically and the panorama list is sorted newest first. Choosing a project
 * refilters the panoramas, and choosing a panorama sets TargetPanorama and enables the wizard's
 * next page. Save and Close are class-wide routed command bindings. While Save runs, a modal
 * operation disables Close and _targetLocked stops selection events from changing the target.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Collections;
using Eltador.EltadorSettings.Localization;
using Eltador.Localization;
using Eltador.Views.Wizard;
using Eltador.ViewModels.Uploads;
using Eltador.WebServices.Errors;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Media;
using Eltador.Comparers;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.Settings.Account
{
	using Panorama = Eltador.Localization.Panorama;
	using WebStandalone = Eltador.Localization.WebStandalone;

	public partial class PanoramaReplaceWindow : EltadorWindow
	{
		private readonly IDispatcher _dispatcher;

		private readonly ILanguagesProvider _languagesProvider;

		/// <summary>
		/// Set when a replace starts and cleared only on the error path, so after a successful
		/// replace later selection changes no longer overwrite TargetPanorama.
		/// </summary>
		private bool _targetLocked;

		private PanoramaViewModel _sourcePanorama;

		private static readonly DirectProperty<PanoramaReplaceWindow, PanoramaViewModel> SourcePanoramaProperty =
			AvaloniaProperty.RegisterDirect<PanoramaReplaceWindow, PanoramaViewModel>(
				nameof(SourcePanorama), prw => prw.SourcePanorama);

		public static readonly StyledProperty<PanoramaViewModel> TargetPanoramaProperty =
			AvaloniaProperty.Register<PanoramaReplaceWindow, PanoramaViewModel>(nameof(TargetPanorama));

		public PanoramaManagementViewModel ViewModel
		{
			get;
		}

		public FilteredObservableCollectionView<PanoramaViewModel> FilteredPanoramas
		{
			get;
		}

		public FilteredObservableCollectionView<string> FilteredProjects
		{
			get;
		}

		/// <summary>
		/// Null while no project is selected, so Filter_Panoramas then only matches panoramas whose
		/// Project is also null.
		/// </summary>
		protected string SelectedProject => (string) ProjectsList.SelectedItem;

		public PanoramaViewModel SourcePanorama
		{
			get => _sourcePanorama;
			private set => SetAndRaise(SourcePanoramaProperty, ref _sourcePanorama, value);
		}

		public PanoramaViewModel TargetPanorama
		{
			get => GetValue(TargetPanoramaProperty);
			set => SetValue(TargetPanoramaProperty, value);
		}

		[Obsolete("This method is required by the Avalonia designer and must not be called directly.", true)]
		public PanoramaReplaceWindow()
			: this(null, AvaloniaContext.Current.Resolve<PanoramaManagementViewModel>())
		{
		}

		[Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
		public PanoramaReplaceWindow(PanoramaViewModel sourcePanorama, PanoramaManagementViewModel viewModel)
		{
			// Both services come from the ambient context rather than from constructor parameters.
			AvaloniaContext.Current.Resolve(out _dispatcher);
			AvaloniaContext.Current.Resolve(out _languagesProvider);
			SourcePanorama = sourcePanorama;
			ViewModel = viewModel;
			DataContext = viewModel;
			InitializeComponent();
			ShellExecutorExtensions.InstallHyperlinkButtonUriNavigation(this);
			// The comparer compares p2 to p1, reversing the order, so a panorama created at 10:00
			// is listed before one created at 09:00.
			SortedObservableCollectionView<PanoramaViewModel> sortedPanoramas = new SortedObservableCollectionView<PanoramaViewModel>(ViewModel.Panoramas, (PanoramaViewModel p1, PanoramaViewModel p2) => p2.TimeOfCreation.CompareTo(p1.TimeOfCreation));
			FilteredPanoramas = new FilteredObservableCollectionView<PanoramaViewModel>(sortedPanoramas, Filter_Panoramas);
			// ViewModel.Projects is copied into a new collection, so projects added to it
			// afterwards do not appear in this window.
			SortedObservableCollectionView<string> sortedProjects = new SortedObservableCollectionView<string>(new System.Collections.ObjectModel.ObservableCollection<string>(ViewModel.Projects),
				new AlphaNumericalComparer(_languagesProvider.ActiveLanguage));
			FilteredProjects = new FilteredObservableCollectionView<string>(sortedProjects, Filter_Projects);
		}

		/// <summary>
		/// Runs once per type, so Save and Close are bound for every instance of the window.
		/// </summary>
		static PanoramaReplaceWindow()
		{
			RoutedCommand.RegisterClassBinding<PanoramaReplaceWindow>(new CommandBinding(ApplicationCommands.Save, Save_Executed, Save_CanExecute));
			RoutedCommand.RegisterClassBinding<PanoramaReplaceWindow>(new CommandBinding(ApplicationCommands.Close, Close_Executed, Close_CanExecute));
		}

		protected override void OnLoaded(RoutedEventArgs e)
		{
			base.OnLoaded(e);
			base.SizeToContent = SizeToContent.Height;
			ScrollViewer.SetVerticalScrollBarVisibility(PanoramasList, ScrollBarVisibility.Auto);
		}

		private static void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			PanoramaReplaceWindow panoramaReplaceWindow = (PanoramaReplaceWindow) sender;
			// Close stays disabled from SetModalOperation in Save_ExecutedAsync until its finally
			// block clears the operation.
			e.CanExecute = ModalOperation.GetModalOperation(panoramaReplaceWindow) == null;
			e.Handled = true;
		}

		private static void Close_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			((PanoramaReplaceWindow) sender).Close();
			e.Handled = true;
		}

		private void SetCanSelectNextPage()
		{
			// Both conditions are needed: a non-empty filtered list alone does not enable the next
			// page until a target is chosen.
			WizardTabs.SetCanSelectNextPage(SelectTarget, FilteredPanoramas.Count > 0 && TargetPanorama != null);
		}

		private bool Filter_Projects(string project)
		{
			// A project is listed only if at least one of its panoramas passes the search, so a
			// project whose panoramas are all local or all the source is never shown.
			return ViewModel.Panoramas.Where((PanoramaViewModel p) => p.Project == project).ToArray().Any((PanoramaViewModel p) => Panorama_MatchesUserSearch(p));
		}

		private bool Filter_Panoramas(PanoramaViewModel panorama)
		{
			return panorama.Project == SelectedProject && Panorama_MatchesUserSearch(panorama);
		}

		private bool Panorama_MatchesUserSearch(PanoramaViewModel panorama)
		{
			// The source panorama and panoramas not in the cloud are never candidates, whatever
			// the search text.
			if (panorama == SourcePanorama || !panorama.IsInCloud)
			{
				return false;
			}
			string text = TargetSearchBox.Text?.Trim();
			// A blank search matches everything. Otherwise the project name must contain the text,
			// ignoring case, or the ViewLink must equal it exactly, so pasting a full link finds
			// that one panorama.
			return string.IsNullOrWhiteSpace(text) || panorama.Project.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) != -1 ||
			       string.Equals(panorama.ViewLink, text, StringComparison.CurrentCultureIgnoreCase);
		}

		private void TargetSearchBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Projects are filtered and auto-selected first, so the panorama filter then compares
			// against the updated SelectedProject.
			FilteredProjects.Filter();
			RefreshListBox(ProjectsList);
			FilteredPanoramas.Filter();
			RefreshPanoramas();
			// The message shows only when the text parses as an absolute URI yet no project
			// matched, such as a pasted link belonging to no eligible panorama.
			InvalidUriMessage.IsVisible = Uri.TryCreate(TargetSearchBox.Text, UriKind.Absolute, out var _) && ProjectsList.Items.Count == 0;
			// Makes Save and Close re-evaluate CanExecute against the new selection.
			RoutedCommand.InvalidateRequerySuggested();
		}

		private void ProjectsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!_targetLocked)
			{
				FilteredPanoramas.Filter();
				RefreshPanoramas();
			}
		}

		private void PanoramasList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!_targetLocked)
			{
				TargetPanorama = (PanoramaViewModel) PanoramasList.SelectedItem;
				SetCanSelectNextPage();
			}
		}

		private void RefreshListBox(ListBox listBox)
		{
			// An existing selection is kept. The first item is chosen only when nothing is
			// selected, and an empty list stays at -1.
			if (listBox.SelectedIndex == -1 && listBox.Items.Count > 0)
			{
				listBox.SelectedIndex = 0;
			}
		}

		private void ProjectsList_Loaded(object sender, RoutedEventArgs e)
		{
			if (!Avalonia.Controls.Design.IsDesignMode)
			{
				// Starts on the target's project if one is set, otherwise the source's. The
				// designer constructor passes a null source, so design mode skips this.
				ProjectsList.SelectedItem = (TargetPanorama ?? SourcePanorama).Project;
			}
		}

		private void RefreshPanoramas()
		{
			// Keeps the current target selected while it is still visible. Otherwise the first
			// item is picked, which sets TargetPanorama through PanoramasList_SelectionChanged.
			if (TargetPanorama == null || !FilteredPanoramas.Contains(TargetPanorama))
			{
				RefreshListBox(PanoramasList);
			}
			else
			{
				PanoramasList.SelectedItem = TargetPanorama;
			}
			SetCanSelectNextPage();
		}

		private void PanoramasList_Loaded(object sender, RoutedEventArgs e)
		{
			RefreshPanoramas();
		}

		private static void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			PanoramaReplaceWindow panoramaReplaceWindow = (PanoramaReplaceWindow) sender;
			// Save is offered only on the ConfirmReplace tab with a target chosen.
			e.CanExecute = panoramaReplaceWindow.TargetPanorama != null && panoramaReplaceWindow.Tabs.SelectedItem == panoramaReplaceWindow.ConfirmReplace;
			e.Handled = true;
		}

		/// <summary>
		/// The returned task is discarded; Save_ExecutedAsync catches its own exceptions and shows
		/// them as messages.
		/// </summary>
		private static void Save_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			((PanoramaReplaceWindow) sender).Save_ExecutedAsync();
		}

		private async Task Save_ExecutedAsync()
		{
			ProgressBar progressBar = new ProgressBar();
			progressBar.Maximum = 1;
			TextBlock textBlock = new TextBlock();
			textBlock.TextAlignment = TextAlignment.Center;
			textBlock.Text = "0 %";
			System.Progress<ByteCountProgress> progress = new System.Progress<ByteCountProgress>();
			progress.ProgressChanged += (object _, ByteCountProgress byteProgress) => {
				_dispatcher.Invoke(() =>
				{
					// Fraction from 0 to 1: 512 of 2048 bytes gives 0.25, which the P0 format
					// shows as a whole percentage.
					double value = (double) byteProgress.CompletedLength / byteProgress.TotalLength;
					progressBar.Value = value;
					textBlock.Text = value.ToString("P0");
				});
			};
			StackPanel stackPanel = new StackPanel();
			stackPanel.Children.Add(progressBar);
			stackPanel.Children.Add(textBlock);
			ModalOperation.SetModalOperation(this, new ModalOperation(
				WebStandalone.Replace_Progress_Title, stackPanel));
			try
			{
				try
				{
					_targetLocked = true;
					// The clone is taken before the replace. On success TargetPanorama becomes the
					// object passed as source and SourcePanorama becomes this clone, while
					// _targetLocked stays set.
					PanoramaViewModel sourcePanorama = SourcePanorama.Clone();
					await ViewModel.ReplacePanoramaAsync(SourcePanorama, TargetPanorama, progress);
					TargetPanorama = SourcePanorama;
					SourcePanorama = sourcePanorama;
					WizardTabs.SetIsCompleted(Tabs, true);
				}
				catch (HttpRequestException httpRequestException)
				{
					await ShowErrorAsync(httpRequestException.Message);
				}
				catch (ApiClientException)
				{
					await ShowErrorAsync(Miscellaneous.WebServices_ServerError_Body);
				}
				catch (Exception)
				{
					await ShowErrorAsync(Panorama.Replace_Error_Body);
				}
			}
			finally
			{
				// Runs after any error message is closed, so the progress overlay and the disabled
				// Close last until the user dismisses it.
				ModalOperation.ClearModalOperation(this, null);
			}

			async Task ShowErrorAsync(string message)
			{
				// Unlocks selection so the user can choose another target after a failure.
				_targetLocked = false;
				await MessageBox.ShowAsync(this, Miscellaneous.Generic_Replace_Button, message,
					b => b.WithOkButton(), MessageBox.ErrorIcon, "");
			}
		}
	}
}
