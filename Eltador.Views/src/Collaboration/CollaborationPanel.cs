/*
 * A UserControl that lists collaboration issues, filters and sorts them, mirrors them as
 * annotations in the renderer and lets one active issue be edited at a time. The constructor
 * resolves its services, weakly subscribes to the view model, the active-document observer and the
 * list's items, creates three dispatcher timers and starts loading issues. View model
 * notifications are marshalled to the UI thread. When the active issue changes, the panel switches
 * between list mode, where every listed issue is annotated, and edit mode, where only the edited
 * issue is annotated and the camera follows it. _defaultViewportLifetimes maps each annotated
 * viewport to its own weak subscription, and the add and remove helpers keep that map and the
 * renderer in step. Unloading stops the timers, clears the active issue and disposes the
 * subscriptions and the view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Collections;
using Eltador.Renderer;
using Eltador.ViewModels;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Collaboration.Bcf;
using static Eltador.ViewModels.Collaboration.CollaborationObserver;

namespace Eltador.Views.Collaboration
{
    public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
    {
        /// <summary>
        /// Read from the current thread's culture on every access, so a culture change takes effect
        /// at the next read.
        /// </summary>
        public static string DateFormat => Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongDatePattern;

        /// <summary>
        /// A renderer operation counts as in progress exactly while _positionSelectCancel is
        /// non-null.
        /// </summary>
        private bool RendererOperationInProgress => _positionSelectCancel != null;

        /// <summary>
        /// Hover tooltips are suppressed in edit mode; they need a hovered issue and no issue being
        /// edited.
        /// </summary>
        private bool CanOpenAnnotationTooltip => _viewModel.HoveredIssue != null && EditingIssue == null;

        public SortedObservableCollectionView<ICollaborationIssue>? Issues
        {
            get => _issues;
            private set => SetAndRaise(IssuesProperty, ref _issues, value);
        }

        /// <summary>
        /// Remaining time in the current sync interval as minutes and seconds: with the 5-minute
        /// interval and 1:20 elapsed, this gives "3:40".
        /// </summary>
        private string MinutesUntilNextRefresh => (_externalSyncInterval - _externalSyncStopwatch.Elapsed).ToString(@"m\:ss");

        public string RefreshButtonHelpText
        {
            get => _refreshButtonHelpText;
            private set => SetAndRaise(RefreshButtonHelpTextProperty, ref _refreshButtonHelpText, value);
        }

        public CollaborationIssueViewModel? EditingIssue
        {
            get => _editingIssue;
            private set
            {
                // The rest of the setter runs only on an actual change, so assigning the same
                // issue again does not rebuild its subscription.
                if (SetAndRaise(EditingIssueProperty, ref _editingIssue, value))
                {
                    // Drops the previous issue's UnsavedChanges subscription so its edits no
                    // longer requery commands.
                    _editingIssuePropertyChangedLifetime?.Dispose();
                    _editingIssuePropertyChangedLifetime = null;
                    if (value != null)
                    {
                        _editingIssuePropertyChangedLifetime = new WeakSubscriptionLifetime();
                        // Each UnsavedChanges change on the edited issue requeries routed commands
                        // for this top level, so Save, Archive and similar commands follow the
                        // edits.
                        PropertyChangedWeakEventManager.AddHandler(value, (_, _) => RoutedCommand.InvalidateRequerySuggested(TopLevel.GetTopLevel(this)), _editingIssuePropertyChangedLifetime, nameof(EditingIssue.UnsavedChanges));
                    }
                    // One immediate requery is needed because the edited issue itself has changed.
                    RoutedCommand.InvalidateRequerySuggested(TopLevel.GetTopLevel(this));
                }
            }
        }

        public ModalOperation? ModalOperation
        {
            get => _modalOperation;
            private set
            {
                SetAndRaise(ModalOperationProperty, ref _modalOperation, value);
                if (value != null)
                {
                    // Any non-null operation moves keyboard focus to the overlay.
                    OperationOverlay.Focus();
                }
            }
        }

        /// <summary>
        /// Only a valid issue with unsaved changes triggers a save prompt; invalid edits are not
        /// offered for saving.
        /// </summary>
        public bool SavePromptRequired => EditingIssue != null && EditingIssue.IsValid && EditingIssue.UnsavedChanges;

        public CollaborationPanel()
        {
            _currentSorting = CollaborationPanelViewModel.DefaultSortDescription;
            // The same interval drives both the sync timer and the countdown shown in the refresh
            // button help text.
            _externalSyncInterval = TimeSpan.FromMinutes(5);
            _defaultViewportLifetimes = new Dictionary<IViewport, WeakSubscriptionLifetime>();
            _subscriptionLifetime = new WeakSubscriptionLifetime();
            _refreshButtonHelpText = string.Empty;

            // Services are resolved before DataContext is set and InitializeComponent runs,
            // because both depend on _viewModel.
            AvaloniaContext.Current.Resolve(out _rendererIssuesManager);
            AvaloniaContext.Current.Resolve(out _settingsViewModelFactory);
            AvaloniaContext.Current.Resolve(out _collaborationIssueCameraAdapter);
            AvaloniaContext.Current.Resolve(out _rendererActiveDocumentObserver);
            AvaloniaContext.Current.Resolve(out _bcfImporterExporter);
            AvaloniaContext.Current.Resolve(out _viewModel);
            AvaloniaContext.Current.Resolve(out _shutdownManager);

            // Setting the DataContext first lets the markup bindings resolve against the view
            // model on their first pass.
            DataContext = _viewModel;
            InitializeComponent();

            // Falls back to the "AnnotationTooltip" resource if InitializeComponent left the field
            // unset.
            if (AnnotationTooltip == null)
            {
                AnnotationTooltip = (ToolTip)Resources["AnnotationTooltip"]!;
            }

            // The comparer is given the panel itself, so the sort order can depend on panel state.
            _issueComparer = new IssueComparer(this);
            // All three subscriptions share _subscriptionLifetime, so the single Dispose in
            // OnUnloaded removes them together.
            PropertyChangedWeakEventManager.AddHandler(_viewModel, ViewModel_PropertyChanged, _subscriptionLifetime);
            PropertyChangedWeakEventManager.AddHandler(_rendererActiveDocumentObserver, RendererActiveDocumentObserver_OnDocumentSourceChanged, _subscriptionLifetime);
            CollectionChangedWeakEventManager.AddHandler(IssuesList.Items, IssueList_OnCollectionChanged, _subscriptionLifetime);

            // Every 5 seconds this refreshes the relative issue ages and the countdown text. It is
            // (re)started once issues have loaded.
            _updateIssueAgeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            _updateIssueAgeTimer.Tick += UpdateIssueAgeTimer_OnTick;
            // The annotation tooltip waits the same show delay that ordinary tooltips on this
            // control use.
            _annotationTooltipTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ToolTip.GetShowDelay(this)) };
            _annotationTooltipTimer.Tick += AnnotationTooltipTimer_OnTick;
            _externalSyncTimer = new DispatcherTimer { Interval = _externalSyncInterval };
            _externalSyncTimer.Tick += ExternalSyncTimer_OnTick;
            _externalSyncStopwatch = new Stopwatch();

            // Loading starts last, so the handlers and timers already exist when the Issues
            // notification arrives.
            _viewModel.BeginLoadIssues(GetIssuesSortDescription());
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Notifications can arrive from any thread; Invoke runs the dispatch synchronously on
            // the UI thread.
            Dispatcher.UIThread.Invoke(() =>
            {
                switch (e.PropertyName)
                {
                    case nameof(_viewModel.CanCreateViewportScreenshot):
                        {
                            // Screenshot availability feeds New_CanExecute, so every top level's
                            // commands are requeried.
                            RoutedCommand.InvalidateRequerySuggested(null);
                            break;
                        }
                    case nameof(_viewModel.HasExternalIssueSource):
                        {
                            // This starts the countdown only if the timer is idle and the source
                            // is external.
                            StartExternalSync();
                            break;
                        }
                    case nameof(_viewModel.Issues):
                        {
                            // The async handler is not awaited; the switch continues once it
                            // reaches its first await.
                            ViewModel_OnIssuesLoadedAsync();
                            break;
                        }
                    case nameof(_viewModel.ActiveIssue):
                        {
                            ViewModel_OnActiveIssueChanged();
                            break;
                        }
                    case nameof(_viewModel.HoveredIssue):
                        {
                            ViewModel_OnHoveredIssueChanged();
                            break;
                        }
                    case nameof(_viewModel.IssuesProvider):
                        {
                            var provider = _viewModel.IssuesProvider;
                            if (provider != null)
                            {
                                // Mode entry is reported here whenever the provider changes, as
                                // well as in OnLoaded.
                                CollaborationObserver.OnModeEntered(provider.Source);
                            }
                            break;
                        }
                }
            });
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);
            StartExternalSync();
            // Annotations are added only while IsLoaded is true, so this is the first point where
            // list or edit annotations actually reach the renderer.
            ResetAnnotationsInRenderer();
            var provider = _viewModel.IssuesProvider;
            if (provider != null)
            {
                CollaborationObserver.OnModeEntered(provider.Source);
            }
        }

        protected override void OnUnloaded(RoutedEventArgs e)
        {
            // Weak subscriptions are disposed once the active issue is cleared, so no later view
            // model or collection notification runs against the panel while it tears down.
            base.OnUnloaded(e);
            _updateIssueAgeTimer.Stop();
            _externalSyncTimer.Stop();
            _externalSyncStopwatch.Stop();
            // Clearing the active issue goes through ViewModel_OnActiveIssueChanged while still
            // subscribed, which releases the edited issue's provider resources and annotation.
            _viewModel.ActiveIssue = null;
            _subscriptionLifetime.Dispose();
            _viewModel.Dispose();
            ResetAnnotationsInRenderer();
            HideAnnotationTooltip();
        }

        private void IssuesList_ContainerPrepared(object? sender, ContainerPreparedEventArgs e)
        {
            // Containers can be prepared again when recycled.
            var item = (Control)e.Container;
            if (item.DataContext is IArchivableCollaborationIssue)
            {
                // Lets styles target archived items through an IsArchived class that follows the
                // issue's state.
                item.BindClass(nameof(IArchivableCollaborationIssue.IsArchived), new Avalonia.Data.Binding(nameof(IArchivableCollaborationIssue.IsArchived), BindingMode.OneWay), item);
            }
            // The SubscribedProperty flag keeps a reused container from receiving its input
            // handlers twice.
            if (!e.Container.GetValue(SubscribedProperty))
            {
                // Tunnel routing lets the panel see the press before the ListBoxItem handles it;
                // marking it handled replaces the default selection click.
                e.Container.AddHandler(InputElement.PointerPressedEvent, IssueListItem_Clicked, RoutingStrategies.Tunnel);
                e.Container.AddHandler(InputElement.KeyDownEvent, IssueListItem_KeyDown, RoutingStrategies.Direct | RoutingStrategies.Bubble);
                e.Container.SetValue(SubscribedProperty, true);
            }
        }

        private void RendererActiveDocumentObserver_OnDocumentSourceChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_rendererActiveDocumentObserver.Source))
            {
                // A different document source clears the search box.
                Dispatcher.UIThread.Invoke(() => IssuesSearch.Text = string.Empty);
            }
        }

        private async Task ViewModel_OnIssuesLoadedAsync()
        {
            var issues = await _viewModel.Issues;
            // The raw issues are first filtered by FilterIssues, and the filtered view is then
            // sorted by _issueComparer.
            _filteredIssues = new FilteredObservableCollectionView<ICollaborationIssue>(issues, FilterIssues);
            Issues = new SortedObservableCollectionView<ICollaborationIssue>(_filteredIssues, _issueComparer);
            // Stop then Start resets the age timer, so its first tick comes a full interval after
            // the load.
            _updateIssueAgeTimer.Stop();
            _updateIssueAgeTimer.Start();
            RoutedCommand.InvalidateRequerySuggested(null);
        }

        private void StartExternalSync()
        {
            if (!_externalSyncTimer.IsEnabled)
            {
                RestartExternalSync();
            }
        }

        /// <summary>
        /// Does nothing without an external source, so a timer that is already running keeps its
        /// schedule.
        /// </summary>
        private void RestartExternalSync()
        {
            var hasExternalIssueSource = _viewModel.HasExternalIssueSource;
            if (hasExternalIssueSource)
            {
                // Stop then Start restarts the timer's countdown, and the stopwatch restarts with
                // it so MinutesUntilNextRefresh stays in step.
                _externalSyncTimer.Stop();
                _externalSyncTimer.Start();
                _externalSyncStopwatch.Restart();
            }
        }

        private void UpdateIssueAgeTimer_OnTick(object? sender, EventArgs e)
        {
            // Issues is set before this timer is first started. ToArray takes a snapshot, so the
            // sorted view is not enumerated while its items are refreshed.
            foreach (var issue in Issues.ToArray())
            {
                issue.RefreshLastModifiedDate();
            }

            RefreshButtonHelpText = string.Format(Localization.Collaboration.ExternalSource_RefreshButton_Help, MinutesUntilNextRefresh);
        }

        private void ExternalSyncTimer_OnTick(object? sender, EventArgs e)
        {
            // The countdown is reset at the same moment Refresh is issued.
            RestartExternalSync();
            ApplicationCommands.Refresh.Execute(null, this);
        }

        private void AnnotationTooltipTimer_OnTick(object? sender, EventArgs e)
        {
            // Hiding also stops this timer, so each hover opens the tooltip at most once;
            // CanOpenAnnotationTooltip is checked again because editing may have begun during the
            // delay.
            HideAnnotationTooltip();
            if (CanOpenAnnotationTooltip)
            {
                var window = TopLevel.GetTopLevel(this) as WindowBase;
                if (window != null)
                {
                    AnnotationTooltip.DataContext = _viewModel.HoveredIssue;
                    ToolTip.SetTip(this, AnnotationTooltip);
                    // The cursor is converted to panel coordinates and used as the placement
                    // offsets; a cursor at (120, 40) in the panel puts the tooltip's top-left edge
                    // there.
                    var mousePoint = this.PointToClient(window.GetMouseScreenPosition());
                    ToolTip.SetPlacement(this, PlacementMode.TopEdgeAlignedLeft);
                    ToolTip.SetHorizontalOffset(this, mousePoint.X);
                    ToolTip.SetVerticalOffset(this, mousePoint.Y);
                    ToolTip.SetIsOpen(this, true);
                }
            }
        }

        private void HideAnnotationTooltip()
        {
            _annotationTooltipTimer.Stop();
            ToolTip.SetIsOpen(this, false);
            // Detaching the tip leaves no stale issue tooltip on the panel.
            ToolTip.SetTip(this, null);
        }

        private void ViewModel_OnHoveredIssueChanged()
        {
            // Each hover change closes the current tooltip and restarts the full delay; when the
            // hovered issue becomes null, the tooltip stays hidden.
            HideAnnotationTooltip();
            if (CanOpenAnnotationTooltip)
            {
                _annotationTooltipTimer.Start();
            }
        }

        private void ViewModel_OnActiveIssueChanged()
        {
            // The previous issue's provider resources and annotation are released before the new
            // edit view model replaces it.
            if (EditingIssue is CollaborationIssueViewModel previousIssue)
            {
                // The provider is assumed to be non-null whenever an issue was being edited.
                _viewModel.IssuesProvider!.ClearIssueResources(previousIssue.Issue);
                RemoveAnnotationAndUnsubscribeIssue(previousIssue.Issue);
            }
            EditingIssue = _viewModel.ActiveIssue.ToIssueViewModel(_viewModel, _bcfImporterExporter);
            if (EditingIssue == null)
            {
                // SelectedIndex -1 means nothing is selected. A container that does not exist
                // falls back to focusing the list.
                if (IssuesList.SelectedIndex != -1)
                {
                    var selectedIssueContainer = IssuesList.ContainerFromIndex(IssuesList.SelectedIndex);
                    (selectedIssueContainer ?? IssuesList).Focus();
                }
                _collaborationIssueCameraAdapter.ResetCamera();
                // Back in list mode, every listed issue is annotated again.
                ResetAnnotationsInRenderer();
            }
            else
            {
                HideAnnotationTooltip();
                // Edit mode clears every annotation so that only the edited issue's viewport is
                // shown.
                RemoveAnnotationsAndUnsubscribeIssues(_viewModel);
                AddAnnotationAndSubscribeIssue(EditingIssue.Issue);
                if (EditingIssue.Issue.DefaultViewport is { CameraPosition: not null })
                {
                    // The camera move is started without awaiting it.
                    _collaborationIssueCameraAdapter.MoveCameraToAsync(EditingIssue.Issue.DefaultViewport);
                }

                if (_viewModel.ActiveIssue is { } activeIssue)
                {
                    // Only a realised container can be selected; if it is missing, the selection
                    // is left unchanged.
                    if (IssuesList.ContainerFromItem(activeIssue) is ListBoxItem container)
                    {
                        container.IsSelected = true;
                    }
                }
            }
        }

        private bool FilterIssues(ICollaborationIssue issue)
        {
            // The search applies even when ShowAllIssues is checked: a case-insensitive substring
            // match in the current culture, so "roof" keeps "Roof leak".
            if (!string.IsNullOrEmpty(IssuesSearch.Text) 
                && !issue.Title.Contains(IssuesSearch.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }
            if (ShowAllIssues.IsChecked.GetValueOrDefault())
            {
                return true;
            }
            // Local sources hide issues whose state id is Done or higher; other sources hide only
            // archived issues.
            if (_viewModel.IssuesProvider.Source is CollaborationIssuesSource.Local)
            {
                return issue.State.Id < CollaborationIssueState.Done.Id;
            }
            return !(issue is IArchivableCollaborationIssue { IsArchived: true });
        }

        private void IssueList_OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var issue in e.OldItems.Cast<ICollaborationIssue>())
                {
                    RemoveAnnotationAndUnsubscribeIssue(issue);
                }
            }
            // In edit mode only the edited issue is annotated, so new items are not added.
            if (e.NewItems != null && EditingIssue == null)
            {
                foreach (var issue in e.NewItems.Cast<ICollaborationIssue>())
                {
                    AddAnnotationAndSubscribeIssue(issue);
                }
            }
            switch (e.Action)
            {
                // A Reset carries no item lists, so annotations are rebuilt from the list's
                // current contents.
                case NotifyCollectionChangedAction.Reset:
                    {
                        ResetAnnotationsInRenderer();
                        break;
                    }
            }
        }

        private void ResetAnnotationsInRenderer()
        {
            // Before IsLoaded this only clears.
            RemoveAnnotationsAndUnsubscribeIssues(_viewModel);
            if (IsLoaded)
            {
                if (EditingIssue != null)
                {
                    AddAnnotationAndSubscribeIssue(EditingIssue.Issue);
                }
                else
                {
                    // IssuesList.Items holds the filtered view, so issues that are filtered out
                    // get no annotation.
                    foreach (var issue in IssuesList.Items.OfType<ICollaborationIssue>())
                    {
                        AddAnnotationAndSubscribeIssue(issue);
                    }
                }
            }
        }

        private void AddAnnotationAndSubscribeIssue(ICollaborationIssue issue)
        {
            // Archived issues are never annotated; the remove helper skips them the same way.
            if (issue is IArchivableCollaborationIssue { IsArchived: true })
            {
                return;
            }
            _rendererIssuesManager.Add(issue.DefaultViewport);
            // Each viewport gets its own lifetime so it can be unsubscribed on its own.
            _defaultViewportLifetimes[issue.DefaultViewport] = new WeakSubscriptionLifetime();
            PropertyChangedWeakEventManager.AddHandler(issue.DefaultViewport, Viewport_OnPropertyChanged, _defaultViewportLifetimes[issue.DefaultViewport]);
        }

        private void RemoveAnnotationAndUnsubscribeIssue(ICollaborationIssue issue)
        {
            if (issue is IArchivableCollaborationIssue { IsArchived: true })
            {
                return;
            }
            _rendererIssuesManager.Remove(issue.DefaultViewport);
            // Issues whose viewport was never subscribed, such as while another issue is edited,
            // have no lifetime to dispose.
            if (_defaultViewportLifetimes.Remove(issue.DefaultViewport, out var lifetime))
            {
                lifetime.Dispose();
            }
        }

        private void RemoveAnnotationsAndUnsubscribeIssues(CollaborationPanelViewModel viewModel)
        {
            // The whole renderer is cleared, then the lifetimes of the currently loaded issues are
            // disposed.
            _rendererIssuesManager.Clear();
            if (viewModel.AreIssuesLoaded)
            {
                // The task is read only when AreIssuesLoaded is true.
                var issues = viewModel.Issues.GetAwaiter().GetResult();
                if (issues != null)
                {
                    foreach (var issue in issues)
                    {
                        if (_defaultViewportLifetimes.Remove(issue.DefaultViewport, out var subscription))
                        {
                            subscription.Dispose();
                        }
                    }
                }
            }
        }

        private void Viewport_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Dispatcher.UIThread.Invoke(() =>
            {
                var viewport = sender as IViewport;
                // In edit mode, changes to viewports not owned by the edited issue are ignored.
                if (EditingIssue != null && viewport?.Owner != EditingIssue.Issue)
                {
                    return;
                }
                switch (e.PropertyName)
                {
                    case nameof(IViewport.Position):
                    // Only position and issue-state changes update the renderer annotation.
                    case IssueStatePropertyName:
                        {
                            _rendererIssuesManager.Update(viewport);
                            break;
                        }
                }
            });
        }

        private void IssueListItem_Clicked(object? sender, PointerPressedEventArgs e)
        {
            ClickIssueItem(sender, e);
        }

        private void IssueListItem_KeyDown(object? sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Return and Space act the same as a click.
                case Key.Return:
                case Key.Space:
                    {
                        ClickIssueItem(sender, e);
                        break;
                    }
            }
        }

        private void ClickIssueItem(object? sender, RoutedEventArgs e)
        {
            if (sender is ListBoxItem { Content: ICollaborationIssue } container)
            {
                // Setting ActiveIssue raises the view model notification that switches the panel
                // into edit mode.
                _viewModel.ActiveIssue = (ICollaborationIssue)container.Content;
                e.Handled = true;
            }
        }

        private void New_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // New is disabled while a creation is pending, after a load error, or when no viewport
            // screenshot can be taken.
            e.CanExecute = _pendingCreateNewIssueTask == null 
                        && _viewModel.LoadError == null 
                        && _viewModel.CanCreateViewportScreenshot;
        }

        private async void New_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (_viewModel.LoadError != null)
            {
                return;
            }
            // When the view model cannot accept a new issue, the user is asked about unsaved
            // changes; Cancel aborts the creation.
            if (!_viewModel.CanReceiveNewIssue && await PromptForUnsavedChangesAsync(true) == DialogResult.Cancel)
            {
                return;
            }
            OnIssueCreated();
            try
            {
                // The pending task is stored so New_CanExecute disables New until it completes;
                // the finally block clears it, including on failure.
                _pendingCreateNewIssueTask = _viewModel.CreateNewIssueAsync(e.Parameter as ICollaborationIssue);
                _viewModel.ActiveIssue = await _pendingCreateNewIssueTask;
            }
            catch (Exception ex)
            {
                await HandleProviderOperationErrorAsync(ex, Localization.Collaboration.CreateIssue_Button);
                // A failed creation returns before any screenshot is taken.
                return;
            }
            finally
            {
                _pendingCreateNewIssueTask = null;
            }
            var issue = EditingIssue?.Issue;
            if (issue?.DefaultViewport?.Image == Guid.Empty)
            {
                await UpdateScreenshotAsync(issue.DefaultViewport);
            }
        }

        private void Delete_OnCanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Delete needs an existing issue from the provider's current document that the
            // provider allows deleting.
            e.CanExecute = EditingIssue != null
                        && !EditingIssue.Issue.IsNewIssue()
                        && EditingIssue.Document == _viewModel.IssuesProvider?.Document
                        && _viewModel.IssuesProvider.CanDeleteIssue(EditingIssue.Issue);
            e.Handled = true;
        }

        private async void Delete_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            if (EditingIssue is { } editingIssue)
            {
                // The overlay stays up for the whole delete and is cleared in finally, whether the
                // delete succeeds or fails.
                ModalOperation = new ModalOperation(Localization.Collaboration.DeleteIssue_OverlayLabel, true);
                try
                {
                    await _viewModel.DeleteIssueAsync(editingIssue.Issue);
                }
                catch (Exception ex)
                {
                    await HandleProviderOperationErrorAsync(ex, Localization.Collaboration.DeleteIssue_Button);
                }
                finally
                {
                    ModalOperation = null;
                }
            }
        }

        private void Archive_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            // For non-archivable issues, or unsaved changes that Save cannot currently handle, e
            // is left unchanged and unhandled.
            if (EditingIssue?.Issue is not IArchivableCollaborationIssue issue
                || (EditingIssue.UnsavedChanges && !ApplicationCommands.Save.CanExecute(null, this)))
            {
                return;
            }
            // Archive also requires an issue that is not new and that the provider allows
            // archiving.
            e.CanExecute = !issue.IsNewIssue()
                        && _viewModel.IssuesProvider.CanArchiveIssue(issue);
            e.Handled = true;
        }
    }
}
