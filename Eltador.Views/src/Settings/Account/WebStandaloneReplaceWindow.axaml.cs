/*
 * Lets the user choose another web standalone to replace a given source standalone, then runs the
 * replacement through the management view model. A project list and a standalone list are
 * filtered, sorted views over the view model's data. The search box text and the selected project
 * drive both filters, and the source standalone is excluded throughout. Choosing a standalone sets
 * TargetStandalone, which enables the wizard's next page and, on the confirmation tab, the Save
 * command. Save asks for confirmation, shows a modal progress indicator while replacing, and
 * blocks Close until the work ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Collections;
using Eltador.Comparers;
using Eltador.EltadorSettings.Localization;
using Eltador.ViewModels.Uploads;
using Eltador.Views.Wizard;

namespace Eltador.Views.Settings.Account
{
    public partial class WebStandaloneReplaceWindow : EltadorWindow
    {
        private readonly ILanguagesProvider _languagesProvider;
        private WebStandaloneViewModel _sourceStandalone;
        /// <summary>
        /// Only a getter is registered and the setter is private, so the source can be read or
        /// bound to but is fixed at construction.
        /// </summary>
        private static readonly DirectProperty<WebStandaloneReplaceWindow, WebStandaloneViewModel?> SourceStandaloneProperty =
            AvaloniaProperty.RegisterDirect<WebStandaloneReplaceWindow, WebStandaloneViewModel?>(
                nameof(SourceStandalone), prw => prw.SourceStandalone);
        /// <summary>
        /// Follows the standalone list's selection, and after a successful replacement it holds the
        /// view model returned by ReplaceStandaloneAsync.
        /// </summary>
        public static readonly StyledProperty<WebStandaloneViewModel?> TargetStandaloneProperty =
            AvaloniaProperty.Register<WebStandaloneReplaceWindow, WebStandaloneViewModel?>(nameof(TargetStandalone));
        public WebStandaloneManagementViewModel ViewModel { get; }
        public FilteredObservableCollectionView<WebStandaloneViewModel> FilteredStandalones { get; }
        public FilteredObservableCollectionView<string> FilteredProjects { get; }
        /// <summary>
        /// Null when no project is selected.
        /// </summary>
        protected string? SelectedProject => ProjectsList.SelectedItem as string;

        public WebStandaloneViewModel? SourceStandalone { get => _sourceStandalone; private set => SetAndRaise(SourceStandaloneProperty, ref _sourceStandalone, value); }
        public WebStandaloneViewModel? TargetStandalone 
        {
            get => GetValue(TargetStandaloneProperty);
            set => SetValue(TargetStandaloneProperty, value);
        }

		/// <summary>
		/// The designer path passes a null source, which is why ProjectsList_Loaded skips its
		/// preselection in design mode.
		/// </summary>
		[Obsolete("This method is required by the Avalonia designer and must not be called directly.", true)]
		public WebStandaloneReplaceWindow() : this(null, AvaloniaContext.Current.Resolve<WebStandaloneManagementViewModel>()) { }

		[Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
		public WebStandaloneReplaceWindow(WebStandaloneViewModel? sourceStandalone, WebStandaloneManagementViewModel viewModel)
        {
            // Resolved first because the project sort below needs the active language for its
            // comparer.
            AvaloniaContext.Current.Resolve(out _languagesProvider);
			SourceStandalone = sourceStandalone;
            ViewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
            this.InstallHyperlinkButtonUriNavigation();
            // Standalones are ordered oldest first by CreateTime, then narrowed to the selected
            // project and the search text.
            FilteredStandalones = new FilteredObservableCollectionView<WebStandaloneViewModel>(new SortedObservableCollectionView<WebStandaloneViewModel>(ViewModel.WebStandalones, (ws1, ws2) => ws1.CreateTime.CompareTo(ws2.CreateTime)), Filter_WebStandalones);
            // Projects are copied into a new collection, so later changes to ViewModel.Projects do
            // not appear in this list.
            FilteredProjects = new FilteredObservableCollectionView<string>(new SortedObservableCollectionView<string>(new ObservableCollection<string>(ViewModel.Projects), new AlphaNumericalComparer(_languagesProvider.ActiveLanguage)), Filter_Projects);
        }

		static WebStandaloneReplaceWindow()
		{
            // Class bindings apply the Save and Close handlers to every instance of this window.
            RoutedCommand.RegisterClassBinding<WebStandaloneReplaceWindow>(new CommandBinding(ApplicationCommands.Save, Save_Executed, Save_CanExecute));
			RoutedCommand.RegisterClassBinding<WebStandaloneReplaceWindow>(new CommandBinding(ApplicationCommands.Close, Close_Executed, Close_CanExecute));
		}

        //Handlers
        private static void Close_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
		{
            WebStandaloneReplaceWindow window = (WebStandaloneReplaceWindow)sender!;
			// Close is refused while a modal operation is set, that is, while a replacement is
			// running.
			e.CanExecute = ModalOperation.GetModalOperation(window) == null;
            e.Handled = true;
		}
		private static void Close_Executed(object? sender, ExecutedRoutedEventArgs e)
		{
			((WebStandaloneReplaceWindow)sender!).Close();
			e.Handled = true;
		}

        //Filtering
        private void SetCanSelectNextPage()
        {
            // The next page needs both a non-empty standalone list and a chosen target.
            WizardTabs.SetCanSelectNextPage(SelectTarget, FilteredStandalones.Count > 0 && TargetStandalone != null);
        }

        /// <summary>
        /// A project is listed only if at least one of its standalones passes the search, so a
        /// project holding only the source standalone is hidden.
        /// </summary>
        private bool Filter_Projects(string project) => ViewModel.WebStandalones.Where(s => s.ProjectName == project).ToArray().Any(WebStandalone_MatchesUserSearch);
        private bool Filter_WebStandalones(WebStandaloneViewModel standalone) =>
            standalone.ProjectName == SelectedProject && WebStandalone_MatchesUserSearch(standalone);
        private bool WebStandalone_MatchesUserSearch(WebStandaloneViewModel standalone)
        {
            // The source can never be its own replacement, so it never matches.
            if (Equals(standalone, SourceStandalone)) return false;
            var searchTerm = TargetSearchBox.Text?.Trim();
            // Blank text matches everything. Otherwise the project name must contain the text,
            // ignoring case, or the view link must equal the whole text. For example, "web"
            // matches project "MyWebApp", but a link must be typed in full.
            return string.IsNullOrWhiteSpace(searchTerm)
                    || standalone.ProjectName.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) != -1
                    || string.Equals(standalone.ViewLink, searchTerm, StringComparison.CurrentCultureIgnoreCase);
        }

        //List managment (searching/selection)
        private void TargetSearchBox_TextChanged(object? sender, TextChangedEventArgs e)
        {
            // Projects are filtered and reselected first, so SelectedProject is current when the
            // standalone filter runs.
            FilteredProjects.Filter();
            RefreshListBox(ProjectsList);
            FilteredStandalones.Filter();
            RefreshStandalones();
            // Warns only when the text is an absolute URI and no project matched, meaning a pasted
            // link found no standalone.
            InvalidUriMessage.IsVisible = Uri.TryCreate(TargetSearchBox.Text, UriKind.Absolute, out _) && ProjectsList.Items.Count == 0;
            // Re-evaluates Save and Close, since the target may have changed.
            RoutedCommand.InvalidateRequerySuggested();
        }
        private void ProjectsList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            FilteredStandalones.Filter();
            RefreshStandalones();
        }
        private void WebStandalonesList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Becomes null when the selection is cleared, which disables the next page.
            TargetStandalone = WebStandalonesList.SelectedItem as WebStandaloneViewModel;
            SetCanSelectNextPage();
        }
        private void RefreshListBox(ListBox listBox)
        {
            // Selects the first item only when nothing is selected, so an existing choice
            // survives.
            if (listBox.SelectedIndex == -1 && listBox.Items.Count > 0) listBox.SelectedIndex = 0;
        }
        private void ProjectsList_Loaded(object? sender, RoutedEventArgs e)
        {
            // Preselects the target's project if one is chosen, otherwise the source's project.
            if (!Avalonia.Controls.Design.IsDesignMode)
                ProjectsList.SelectedItem = TargetStandalone != null ? TargetStandalone.ProjectName : SourceStandalone!.ProjectName;
        }
        private void RefreshStandalones()
        {
            // Keeps the current target selected while it is still visible; otherwise falls back to
            // the first item.
            if (TargetStandalone == null || !FilteredStandalones.Contains(TargetStandalone))
                RefreshListBox(WebStandalonesList);
            else
                WebStandalonesList.SelectedItem = TargetStandalone;
            SetCanSelectNextPage();
        }
        private void WebStandalonesList_Loaded(object? sender, RoutedEventArgs e)
        {
            RefreshStandalones();
        }

        //Saving/Completion
        private static void Save_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            WebStandaloneReplaceWindow window = (WebStandaloneReplaceWindow)sender!;
            // Saving is allowed only on the confirmation tab with a target chosen.
            e.CanExecute = window.TargetStandalone != null && window.Tabs.SelectedItem == window.ConfirmReplace;
            e.Handled = true;
        }
        /// <summary>
        /// The task is not awaited, so errors are handled inside Save_ExecutedAsync.
        /// </summary>
        private static void Save_Executed(object? sender, ExecutedRoutedEventArgs e) => ((WebStandaloneReplaceWindow)sender!).Save_ExecutedAsync();
		private async Task Save_ExecutedAsync()
		{
            // Only OK proceeds; cancelling leaves everything unchanged.
            switch (await MessageBox.ShowAsync(this, Localization.WebStandalone.Replace_Confirm_Title, Localization.WebStandalone.Replace_Confirm_Body, b => b.WithOkButton(Localization.Miscellaneous.Generic_Replace_Button).WithCancelButton())) 
            {
                case DialogResult.OK:
                    // Setting a modal operation also disables Close through Close_CanExecute.
                    ModalOperation.SetModalOperation(this, new(Localization.WebStandalone.Replace_Progress_Title, new ProgressBar { IsIndeterminate = true }));
                    try
                    {
						TargetStandalone = await ViewModel.ReplaceStandaloneAsync(SourceStandalone!, TargetStandalone!);
                        WizardTabs.SetIsCompleted(Tabs, true);
					}
                    catch (Exception ex)
                    {
						// The error box is not awaited, so the finally block clears the progress
						// indicator at once.
						_ = MessageBox.ShowAsync(this, Localization.Miscellaneous.Generic_Replace_Button, ex.Message, b => b.WithOkButton(), MessageBox.ErrorIcon);
					}
                    finally
                    {
                        // Runs on success and on failure so the window never stays locked, and the
                        // requery re-enables Close.
                        ModalOperation.ClearModalOperation(this);
                        RoutedCommand.InvalidateRequerySuggested();
                    }
                    break;
            }
		}
    }
}
