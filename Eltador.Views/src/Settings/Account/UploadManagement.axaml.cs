/*
 * Shows a sorted, searchable list of upload projects and can migrate all uploads behind a modal
 * progress view. Project names come from the panorama and web standalone managers plus the
 * currently active document. The constructor resolves its services from AvaloniaContext, starts
 * loading migration data in the background and attaches weak handlers. Every project or
 * active-document change goes through UpdateActiveProject or OnProjectsChanged and then
 * EnsureProjectSelection, which keeps the list selection and the view model's SelectedProject in
 * step. SetParentWindow must be called so that closing the window disposes the two manager view
 * models.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Templates;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Documents;
using Eltador.Collections;
using Eltador.Common;
using Eltador.Comparers;
using Eltador.EltadorSettings.Localization;
using Eltador.Integration.Common;
using Eltador.Panorama;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.SiteContext;
using Eltador.ViewModels.Panorama;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.Uploads;
using Eltador.ViewModels.UploadsMigration;
using Eltador.Views.Licensing;
using Eltador.Views.Settings.Account;
using Eltador.Views.UploadsMigration;
using Eltador.WebStandalone.Dto;
using LocalizationModal = Eltador.Localization;

namespace Eltador.Views.Settings.Account
{
    public partial class UploadManagement : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with inherits set to true, so a value set on an ancestor element is visible
        /// to every descendant that has no value of its own.
        /// </summary>
        public static readonly AttachedProperty<bool> IsUserLoggedInProperty = AvaloniaProperty.RegisterAttached<InputElement, bool>("IsUserLoggedIn", typeof(UploadManagement), inherits: true);

        public static bool GetIsUserLoggedIn(InputElement element) => element.GetValue(IsUserLoggedInProperty);

        public static void SetIsUserLoggedIn(InputElement element, bool value) => element.SetValue(IsUserLoggedInProperty, value);

        /// <summary>
        /// Only UpdateActiveProject sets this. Each change reaches OnProjectsChanged through the
        /// class handler registered in the static constructor.
        /// </summary>
        public static readonly StyledProperty<string> ActiveProjectProperty = AvaloniaProperty.Register<UploadManagement, string>(nameof(ActiveProject));

        public string ActiveProject
        {
            get => GetValue(ActiveProjectProperty);
            private set => SetValue(ActiveProjectProperty, value);
        }

        public static readonly RoutedCommand MigrateAllUploadsCommand = new RoutedCommand("MigrateAllUploads");

        static UploadManagement()
        {
            // The class handler is registered once for the type and runs for every instance, so a
            // new active project name is added to the project list straight away.
            ActiveProjectProperty.Changed.AddClassHandler<UploadManagement>(OnActiveProjectChanged);
        }

        private static void OnActiveProjectChanged(UploadManagement um, AvaloniaPropertyChangedEventArgs e) => um.SubscribeToActiveDocumentChanges(e);
        
        private void SubscribeToActiveDocumentChanges(AvaloniaPropertyChangedEventArgs e)
        {
            // OnProjectsChanged ignores both of its arguments, so a null sender is harmless here.
            OnProjectsChanged(null, e);
        }

        public UploadManagement()
        {
            MigrateAllUploadsHelpText = LocalizationModal.UploadManagement.Migration_Button_HelpText;
            AvaloniaContext.Current.Resolve(out _languagesProvider);
            AvaloniaContext.Current.Resolve(out _rendererActiveDocumentObserver);
            AvaloniaContext.Current.Resolve(out _documents);
            AvaloniaContext.Current.Resolve(out _migrationState);
            AvaloniaContext.Current.Resolve(out _uploadsMigrationDataProvider);
            AvaloniaContext.Current.Resolve(out _uploadsMigrationController);
            AvaloniaContext.Current.Resolve(out _uploadMigrationDialogs);
            AvaloniaContext.Current.Resolve(out _progressInfoFactory);
            AvaloniaContext.Current.Resolve(out _standaloneExportState);
            AvaloniaContext.Current.Resolve(out _logger);
            AvaloniaContext.Current.Resolve(out _dispatcher);
            AvaloniaContext.Current.Resolve(out _viewModel);
            DataContext = _viewModel;
            // The catch swallows every failure, so this task still runs to completion, and the
            // continuation at the end of the constructor requeries commands even after a failed
            // fetch.
            var migrationDataFetchingTask = Task.Run(async () =>
            {
                // ignoring exceptions when loading migration data during startup
                try
                {
                    await _uploadsMigrationDataProvider.GetAllMigrationDataAsync();
                }
                catch
                {
                }
            });

            InitializeComponent();

            // Projects are sorted with an alphanumeric comparer for the active language, then
            // wrapped in a filtered view that the search box narrows.
            var sortedProjects = new SortedObservableCollectionView<UploadManagementProjectViewModel>(
                _viewModel.Projects, new ProjectViewModelComparer(new AlphaNumericalComparer(_languagesProvider.ActiveLanguage)));
            ProjectsList.ItemsSource = _filteredProjects = new FilteredObservableCollectionView<UploadManagementProjectViewModel>(sortedProjects);

            // Weak subscriptions mean the manager view models do not keep this control alive.
            PropertyChangedWeakEventManager.AddHandler(WebStandaloneManager.ViewModel, OnProjectsChanged, this, nameof(ManagementViewModel.Projects));
            PropertyChangedWeakEventManager.AddHandler(PanoramaManager.ViewModel, OnProjectsChanged, this, nameof(ManagementViewModel.Projects));
            _migrationModalOperationTemplate = (DataTemplate)Resources["UploadsMigrationModalOperationTemplate"];
            // This must come after InitializeComponent and after _filteredProjects is assigned.
            // Setting ActiveProject fires OnProjectsChanged, which uses both the manager views and
            // ProjectsList.
            UpdateActiveProject();
            PropertyChangedWeakEventManager.AddHandler(_rendererActiveDocumentObserver, OnActiveDocumentChanged, this, nameof(RendererActiveDocumentObserver.Source));
            _documents.ActiveDocumentChanged += WeakEventHandler.Build<ActiveDocumentChangedEventArgs>(OnActiveDocumentChanged, this, onDetach: h => _documents.ActiveDocumentChanged -= h);
            _documents.DocumentRenamed += WeakEventHandler.Build<DocumentRenamedEventArgs>(CadDocuments_OnDocumentRenamed, this, onDetach: h => _documents.DocumentRenamed -= h);
            PropertyChangedWeakEventManager.AddHandler(_viewModel, ViewModel_OnPropertyChanged, this);
            PropertyChangedWeakEventManager.AddHandler(_standaloneExportState, StandaloneExportState_OnPropertyChanged, this, nameof(BaseCaptureState.IsRunning));
            // Once migration data has loaded, commands are requeried so the migrate button can
            // reflect the ready item count.
            migrationDataFetchingTask.ContinueWith(_ => RoutedCommand.InvalidateRequerySuggested(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// This is the only place OnWindowClosed is attached, so without this call the manager view
        /// models are never disposed.
        /// </summary>
        internal void SetParentWindow(Window window) => window.Closed += OnWindowClosed;

        /// <summary>
        /// Both managers refresh at the same time, and the returned task finishes when both are
        /// done.
        /// </summary>
        private Task RefreshViewsAsync() => Task.WhenAll(PanoramaManager.RefreshAsync(), WebStandaloneManager.RefreshAsync());

        private async Task MigrateAllUploadsAsync()
        {
            // One token source is shared by the progress info and the modal operation, so
            // cancelling from either one stops MigrateUploadsAsync.
            CancellationTokenSource? cts = new();
            var progressInfo = _progressInfoFactory.Invoke();
            progressInfo.SetCancellationTokenSource(cts);
            // The ready count is read before migration begins and becomes the maximum of the
            // progress bar.
            var totalResultsCount = _uploadsMigrationDataProvider.GetCurrentMigrationReadyItemsCount();
            try
            {
                _migrationState.BeginMigration();
                var title = string.Format(LocalizationModal.UploadManagement.Migration_CloudUpgrade_Progress_Title, LocalizationModal.UploadManagement.ChaosCloud_Name);
                StartMigrationModalOperation(totalResultsCount, title, progressInfo, cts);
                var (rejectedPanoramas, rejectedTours, rejectedWebStandalones) = await _uploadsMigrationController.MigrateUploadsAsync(progressInfo, cts.Token);
                // If any panorama, tour or web standalone upload is rejected, the failure dialog
                // is shown instead of the completion message.
                if (rejectedPanoramas.Any() || rejectedTours.Any() || rejectedWebStandalones.Any())
                {
                    await _uploadMigrationDialogs.ShowUploadMigrationFailedMessageAsync(EltadorWindow.GetWindow(this)!, rejectedPanoramas, rejectedTours, rejectedWebStandalones);
                }
                else
                {
                    title = string.Format(LocalizationModal.UploadManagement.Migration_CloudUpgrade_Progress_Title, LocalizationModal.UploadManagement.ChaosCloud_Name);
                    var text = string.Format(LocalizationModal.UploadManagement.Migration_CloudUpgrade_Progress_Finished_Text, LocalizationModal.UploadManagement.ChaosCloud_Name);
                    ModalOperation.SetModalOperation(this, new ModalOperation(title, text));
                    await ModalOperation.ShowOperationCompleteMessage(this, 5000);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                var window = EltadorWindow.GetWindow(this);
                await MessageBox.ShowAsync(window!, LocalizationModal.UploadManagement.Migration_MigrationFailed_Title, LocalizationModal.UploadManagement.Migration_MigrationFailed_Body, b => b.WithOkButton(), MessageBox.ErrorIcon);
            }
            finally
            {
                // This cleanup runs on success, cancellation and error alike. It closes the
                // migration state, removes the modal, completes the progress and disposes the
                // token source before reloading both managers.
                _migrationState.EndMigration();
                ModalOperation.ClearModalOperation(this);
                progressInfo.Complete();
                cts.Dispose();
                await RefreshViewsAsync();
            }
        }

        private void StartMigrationModalOperation(int migrationItemsCount, string title, IProgressInfo progressInfo, CancellationTokenSource cancellationTokenSource)
        {
            // The template is built without data, and its bindings then read from the progress
            // info set as its DataContext.
            var operationVisual = _migrationModalOperationTemplate.Build(null)!;
            operationVisual.DataContext = progressInfo;
            // Progress starts at 0 of the item count, for example 0 of 12 when twelve items are
            // ready.
            progressInfo.SetProgress(0, migrationItemsCount, title);
            ModalOperation.SetModalOperation(this, new ModalOperation(title, operationVisual, cancellationTokenSource));
        }

        private void OnActiveDocumentChanged(object? sender, EventArgs e)
        {
            // Document events can arrive from outside the UI thread, so the update is routed
            // through the dispatcher.
            _dispatcher.Invoke(UpdateActiveProject, CancellationToken.None);
        }

        private void CadDocuments_OnDocumentRenamed(object? sender, DocumentRenamedEventArgs e)
        {
            _dispatcher.Invoke(UpdateActiveProject, CancellationToken.None);
        }

        private void ViewModel_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any view model property change requeries commands, so the migrate command follows
            // UserIsLoggedIn.
            RoutedCommand.InvalidateRequerySuggested();
        }

        private void StandaloneExportState_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only web exports drive the upload modal here, and only a signed-in user's run opens
            // it; other capture runs leave the modal untouched.
            if (!_standaloneExportState.IsWebExport || (!_viewModel.UserIsLoggedIn && _standaloneExportState.IsRunning))
            {
                return;
            }

            // Example: a web export starts for a signed-in user and the modal opens; when
            // IsRunning turns false the modal is cleared, even for a signed-out user, because that
            // check blocks only while the export is running.
            _dispatcher.InvokeAsync(() =>
            {
            // IsRunning is read again inside the dispatched action, so the value used is the one
            // at the time the action runs.
            ModalOperation.SetModalOperation(this, _standaloneExportState.IsRunning ? new ModalOperation(LocalizationModal.WebStandalone.Upload_Progress_Name) : null);
            }, CancellationToken.None);
        }

        private void UpdateActiveProject()
        {
            // The renderer's source document wins; the active CAD document is the fallback. If
            // neither exists, ActiveProject becomes null.
            string? name = _rendererActiveDocumentObserver.Source?.Name;

            if (name == null)
            {
                name = _documents.ActiveDocument?.Name;
            }

            ActiveProject = name;
            EnsureProjectSelection();
        }

        private void EnsureProjectSelection()
        {
            // A selection that is still visible in the filtered list is kept. Otherwise the
            // selection falls back to the active project, and if that name is not listed either,
            // the view model holds the name but the list selection is left as it was.
            if (!TryGetProjectViewModelByName(_viewModel.SelectedProject, out _))
            {
                // fallback: decide for new selection
                _viewModel.SelectedProject = ActiveProject;
                
                if (TryGetProjectViewModelByName(ActiveProject, out var newSelection))
                {
                    ProjectsList.SelectedItem = newSelection;
                    ProjectsList.ScrollIntoView(newSelection);
                }
            }
        }

        private bool TryGetProjectViewModelByName(string? projectName, out UploadManagementProjectViewModel? projectViewModel)
        {
            try
            {
                // SingleOrDefault throws when two visible projects share a name, and the catch
                // reports that case as not found. A null name matches a project whose Name is
                // null.
                projectViewModel = _filteredProjects.SingleOrDefault(x => x.Name == projectName);
            }
            catch
            {
                projectViewModel = null;
                return false;
            }

            return projectViewModel != null;
        }

        private void OnProjectsChanged(object? sender, EventArgs e)
        {
            // The names from both managers are concatenated as they are, so a name present in both
            // appears twice in the list passed on.
            var allProjects = PanoramaManager.ViewModel.Projects.Concat(WebStandaloneManager.ViewModel.Projects).ToList();
            if (ActiveProject != null)
            {
                // The active document's name is added even when it has no uploads, so it can still
                // be selected.
                allProjects.Add(ActiveProject);
            }

            _viewModel.OnProjectsChanged(allProjects);
            // Selection is checked again after the list changes, because the previously selected
            // project may no longer exist.
            EnsureProjectSelection();

            // Projects might be sorted at the end of the list, we need to scroll into view again.
            if (ProjectsList.SelectedItem != null)
            {
                ProjectsList.ScrollIntoView(ProjectsList.SelectedItem);
            }
        }

        private void SearchBox_OnTextChanged(object? sender, TextChangedEventArgs e)
        {
            var text = SearchTextBox.Text;
            // Matching is a case-insensitive substring test in the current culture, and empty text
            // shows every project.
            _filteredProjects.Filter(viewModel => string.IsNullOrEmpty(text) || viewModel.Name.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) > -1);

            // When switching between different properties (e.g. switching from Uploads to Panoramas property),
            // SelectedItem remains set to the previously selected item and lists all properties after a new search is provided
            // (i.e. the filter is not applied and all properties are displayed).
            // As a solution, we call FirstOrDefault to reassign SelectedItem and SelectedIndex.
            if (ProjectsList.SelectedItem == null || _viewModel.SelectedProject == null || !_filteredProjects.Any(p => p.Name == _viewModel.SelectedProject))
            {
                // If the selection is missing or filtered out, the first visible project is
                // selected, or nothing when the filter matches none.
                ProjectsList.SelectedItem = _filteredProjects.FirstOrDefault();
            }
        }

        private void ProjectsList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Only the first added item counts. A pure deselection adds nothing, so
            // SelectedProject keeps its previous name.
            var selectedProject = e.AddedItems.Cast<UploadManagementProjectViewModel>().FirstOrDefault();
            if (selectedProject != null)
            {
                _viewModel.SelectedProject = selectedProject.Name;
            }
        }

        private void SelectAll_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            // SelectAll is forwarded to the content of the current tab. The casts expect a
            // selected tab whose content is a UserControl.
            UserControl selectedTab = (UserControl)((TabItem)Tabs.SelectedItem!).Content!;
            ApplicationCommands.SelectAll.Execute(null, selectedTab);
        }

        private void MigrateAllUploadsCommand_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the event handled stops it routing further, so this check alone decides
            // whether the migrate command is enabled.
            e.CanExecute = _viewModel.UserIsLoggedIn && _uploadsMigrationDataProvider.GetCurrentMigrationReadyItemsCount() > 0;
            e.Handled = true;
        }

        /// <summary>
        /// The handler is async void, so the catch keeps exceptions from escaping it. Migration
        /// starts only when data is returned, a window is found and the user confirms the prompt.
        /// </summary>
        private async void MigrateAllUploadsCommand_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var migrationData = await _uploadsMigrationDataProvider.GetAllMigrationDataAsync();
                if (migrationData != null && EltadorWindow.GetWindow(this) is EltadorWindow window && await _uploadMigrationDialogs.ShowPromptToMigrateUploadsDialogAsync(window, migrationData.PanoramaCount, migrationData.GalleryCount, migrationData.StandaloneCount))
                {
                    await MigrateAllUploadsAsync();
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        private async void Refresh_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            // There is no catch here, so a failed refresh escapes this async void handler.
            await RefreshViewsAsync();
        }

        private void OnWindowClosed(object? sender, EventArgs e)
        {
            ((Window)sender!).Closed -= OnWindowClosed;
            // The handler detaches itself first, so for a given window it runs once and disposes
            // both manager view models.
            PanoramaManager.ViewModel.Dispose();
            WebStandaloneManager.ViewModel.Dispose();
        }
    }
}
