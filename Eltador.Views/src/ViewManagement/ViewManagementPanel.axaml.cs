/*
 * Shows the CAD views in one or more list boxes and keeps their selection in step with the view
 * model's active view. It filters those lists from a search box after a short pause in typing, and
 * handles the commands for creating, opening, saving and cancelling view edits and for opening
 * light management. List boxes and their items opt in through attached properties, and class
 * handlers then register them with the nearest ancestor panel when they load. Saves run inside a
 * modal operation while the dispatcher is pumped until the save task ends. Unsaved-change prompts
 * are chained through a shared task, so a new prompt first waits for the previous one to finish.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Views;
using Eltador.Collections;
using Eltador.EltadorSettings;
using Eltador.ViewModels;
using Eltador.ViewModels.LightManagement;
using Eltador.ViewModels.ViewManagement;
using Eltador.Views.LightManagement;
using Eltador.Views.RendererInput;
using ViewProperty = Eltador.ViewModels.ViewManagement.ViewProperty;

namespace Eltador.Views.ViewManagement
{
    public partial class ViewManagementPanel : UserControl, IPromptSave, IWeakSubscriptionLifetime, IViewManagementDialogProvider
    {
        /// <summary>
        /// True only when an editing view exists and its error state does not block all input; a
        /// null EditingView fails the property pattern and gives false.
        /// </summary>
        private bool IsEditingActive => _viewModel.EditingView is { ViewErrorBlocksAllInput: false };

        public event EventHandler Terminated;
        /// <summary>
        /// Static backing field, so every panel instance shares the expanded state of the favorites
        /// list, and the state survives when a panel is recreated.
        /// </summary>
        private static bool _isFavoriteViewListExpanded = true;

        public bool IsFavoriteViewListExpanded
        {
            get => _isFavoriteViewListExpanded;
            set => _isFavoriteViewListExpanded = value;
        }

        /// <summary>
        /// Inherited attached property, so any descendant control reads the value set on an
        /// ancestor unless it sets its own.
        /// </summary>
        public static readonly AttachedProperty<ViewItemViewModel> SelectedViewProperty =
            AvaloniaProperty.RegisterAttached<ViewManagementPanel, Control, ViewItemViewModel>
                ("SelectedView", inherits: true);

        public static ViewItemViewModel GetSelectedView(Control obj) => obj.GetValue(SelectedViewProperty);

        public static void SetSelectedView(Control obj, ViewItemViewModel value) => obj.SetValue(SelectedViewProperty, value);

        /// <summary>
        /// Inherited like SelectedView, so one setting on a container applies to every item below
        /// it.
        /// </summary>
        public static readonly AttachedProperty<bool> DisplayProjectNamePerItemProperty =
            AvaloniaProperty.RegisterAttached<ViewManagementPanel, Control, bool>
                ("DisplayProjectNamePerItem", inherits: true);

        public static bool GetDisplayProjectNamePerItem(Control obj) => obj.GetValue(DisplayProjectNamePerItemProperty);

        public static void SetDisplayProjectNamePerItem(Control obj, bool value) => obj.SetValue(DisplayProjectNamePerItemProperty, value);

        public static readonly RoutedCommand StartViewCreationCommand = new RoutedCommand("StartViewCreation");
        public static readonly RoutedCommand EditLightPresetCommand = new RoutedCommand("EditLightPreset");
        public static readonly RoutedCommand CreateLightPresetCommand = new RoutedCommand("CreateLightPreset");

        /// <summary>
        /// Built in the static constructor; it yields an empty string when view creation is allowed
        /// and a help text otherwise.
        /// </summary>
        public static readonly FuncValueConverter<ViewManagementPanelViewModel, string> StartViewCreationTooltipConverter;

        private readonly List<ListBox> _listBoxes = new List<ListBox>();
        /// <summary>
        /// Debounce timer: each keystroke restarts it, and the filter runs once 200 ms after the
        /// last change.
        /// </summary>
        private readonly DispatcherTimer _searchTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        private readonly ICadViews _cadViews;
        private readonly IEltadorViewDataManager _eltadorViewDataManager;
        private readonly ILogger _logger;
        private readonly ViewManagementPanelViewModel _viewModel;
        private readonly IShutdownManager _shutdownManager;
        private readonly FavoriteViewNavigationHandler _favoriteViewSelector;
        private readonly KeyInputHandler _keyInputHandler;
        private readonly IProjectSettings _projectSettings;
        private readonly ILightManagement _lightManagement;
        private readonly IApplicationState _applicationState;
        /// <summary>
        /// Completion of the previous unsaved-change prompt. It starts as an already completed task
        /// so the first prompt does not wait.
        /// </summary>
        private Task<bool> _savePromptCancelledTask = Task.FromResult(false);
        /// <summary>
        /// Set when the GUI mode is changing to light management or when the edit-preset command
        /// opens it, and cleared each time the panel loads.
        /// </summary>
        private bool _switchToLightManagementRequested;
        /// <summary>
        /// True only while a click-driven selection is pushed to the view model, so SetActiveView
        /// selects the item without scrolling it into view.
        /// </summary>
        private bool _ignoreViewChange;
        private EltadorWindow _ownerWindow;

        /// <summary>
        /// Prompts go through this field rather than calling the interface methods on this panel
        /// directly. The constructor sets it to the panel itself.
        /// </summary>
        internal IViewManagementDialogProvider DialogProvider;

        /// <summary>
        /// Setting this to true on a ListBox makes the enclosing panel track it for selection
        /// syncing and search filtering once it loads.
        /// </summary>
        public static readonly AttachedProperty<bool> IsViewsListProperty =
            AvaloniaProperty.RegisterAttached<ViewManagementPanel, ListBox, bool>
                ("IsViewsList");

        public static bool GetIsViewsList(ListBox obj) => obj.GetValue(IsViewsListProperty);

        public static void SetIsViewsList(ListBox obj, bool value) => obj.SetValue(IsViewsListProperty, value);

        /// <summary>
        /// Setting this to true on a ListBoxItem makes the enclosing panel handle its pointer press
        /// and release to select a view.
        /// </summary>
        public static readonly AttachedProperty<bool> IsViewsListItemProperty =
            AvaloniaProperty.RegisterAttached<ViewManagementPanel, ListBoxItem, bool>
                ("IsViewsListItem");

        public static bool GetIsViewsListItem(ListBoxItem obj) => obj.GetValue(IsViewsListItemProperty);

        public static void SetIsViewsListItem(ListBoxItem obj, bool value) => obj.SetValue(IsViewsListItemProperty, value);

        /// <summary>
        /// Services are resolved before any subscription that uses them. SetActiveView runs before
        /// InitializeComponent, while no list box is tracked yet; list boxes call it again as they
        /// load.
        /// </summary>
        public ViewManagementPanel()
        {
            DialogProvider = this;

            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _cadViews);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _eltadorViewDataManager);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _logger);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _viewModel);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _shutdownManager);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _favoriteViewSelector);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _keyInputHandler);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _projectSettings);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _lightManagement);
            ComponentContextExtensions.Resolve(AvaloniaContext.Current, out _applicationState);

            // This subscription is tied to the current GUI mode's lifetime rather than to the
            // panel, so it ends when that lifetime ends.
            var lifetime = _applicationState.CurrentModeSubscriptionLifetime;
            _applicationState.GuiModeChanging += WeakEventHandler.Build<GuiModeChangingEventArgs>(OnGuiModeChanging, lifetime, h => _applicationState.GuiModeChanging -= h);

            DataContext = _viewModel;
            PropertyChangedWeakEventManager.AddHandler(_viewModel, ViewModel_OnPropertyChanged, this);
            SetActiveView();

            // Adding, removing or changing any CAD view only refreshes command availability. The
            // weak handlers live as long as the panel, which serves as their subscription
            // lifetime.
            _cadViews.ViewAdded += WeakEventHandler.Build<ViewAddedEventArgs>(ViewChanged, this, h => _cadViews.ViewAdded -= h);
            _cadViews.ViewRemoved += WeakEventHandler.Build<ViewRemovedEventArgs>(ViewChanged, this, h => _cadViews.ViewRemoved -= h);
            _cadViews.ViewChanged += WeakEventHandler.Build<ViewChangedEventArgs>(ViewChanged, this, h => _cadViews.ViewChanged -= h);

            InitializeComponent();

            _searchTimer.Tick += FilterPresets;
        }

        /// <summary>
        /// Registers the class handlers once for all instances. KeyDown is taken in the tunnel
        /// phase, so the panel sees navigation keys before child controls such as the list boxes
        /// can consume them.
        /// </summary>
        static ViewManagementPanel()
        {
            IsViewsListProperty.Changed.AddClassHandler<ListBox>(RegisterListBox);
            IsViewsListItemProperty.Changed.AddClassHandler<ListBoxItem>(RegisterListBoxItem);
            InputElement.KeyDownEvent.AddClassHandler<ViewManagementPanel>((s, e) => s.PreviewKeyDown(e), RoutingStrategies.Tunnel);

            // A null view model gives an empty string. The wrong-document text takes priority:
            // when the active document cannot take a view, the projection mode check is never
            // shown.
            StartViewCreationTooltipConverter = new FuncValueConverter<ViewManagementPanelViewModel, string>(vm =>
            {
                if (vm is null)
                {
                    return string.Empty;
                }

                return vm.CanCreateViewInActiveDocument
                    ? vm.CanCreateViewWithCurrentSettings ? string.Empty : Localization.ViewManagement.CreateView_WrongProjectionMode_HelpText
                    : string.Format(Localization.ViewManagement.CreateView_WrongDocument_HelpText, vm.ActiveDocumentName);
            });
        }

        /// <summary>
        /// Resolves the owner window only after the panel is in a visual tree, since before that no
        /// window can be found.
        /// </summary>
        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);

            _ownerWindow = EltadorWindow.GetWindow(this);
            _switchToLightManagementRequested = false;
        }

        /// <summary>
        /// Only a switch into light management sets the flag; changes to other modes leave it as it
        /// is.
        /// </summary>
        private void OnGuiModeChanging(object sender, GuiModeChangingEventArgs e)
        {
            if (e.NewMode == GuiMode.LightManagement)
            {
                _switchToLightManagementRequested = true;
            }
        }

        /// <summary>
        /// PageUp and PageDown always step through favorite views. NumPad9 and NumPad3 do the same
        /// only when NumLock is off, where they act as page keys. Navigation is not awaited, and
        /// only a faulted task is logged through its continuation. Marking the event handled stops
        /// the key from reaching child controls.
        /// </summary>
        private void PreviewKeyDown(KeyEventArgs e)
        {
            switch (e.PhysicalKey)
            {
                // Keyboard shortcuts for active favorite view navigation
                case PhysicalKey.PageUp:
                    _favoriteViewSelector.NavigateToPreviousFavoriteViewAsync()
                        .ContinueWith(t => _logger.LogException(t.Exception!), TaskContinuationOptions.OnlyOnFaulted);
                    e.Handled = true;
                    break;
                case PhysicalKey.PageDown:
                    _favoriteViewSelector.NavigateToNextFavoriteViewAsync()
                        .ContinueWith(t => _logger.LogException(t.Exception!), TaskContinuationOptions.OnlyOnFaulted);
                    e.Handled = true;
                    break;
                case PhysicalKey.NumPad9 when _keyInputHandler.IsNumLockOff():
                    _favoriteViewSelector.NavigateToPreviousFavoriteViewAsync()
                        .ContinueWith(t => _logger.LogException(t.Exception!), TaskContinuationOptions.OnlyOnFaulted);
                    e.Handled = true;
                    break;
                case PhysicalKey.NumPad3 when _keyInputHandler.IsNumLockOff():
                    _favoriteViewSelector.NavigateToNextFavoriteViewAsync()
                        .ContinueWith(t => _logger.LogException(t.Exception!), TaskContinuationOptions.OnlyOnFaulted);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Acts only when the property turns true. On every load of the list box it finds the
        /// nearest ancestor panel and registers with it; without such an ancestor the list box
        /// stays untracked.
        /// </summary>
        private static void RegisterListBox(ListBox box, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.GetNewValue<bool>())
            {
                box.Loaded += (_, _) =>
                {
                    var panel = box.FindAncestorOfType<ViewManagementPanel>();
                    if (panel != null)
                    {
                        panel.ListBox_Loaded(box);
                        box.PropertyChanged += panel.ListBox_PropertyChanged;
                        box.Unloaded += panel.ListBox_Unloaded;
                    }
                };
            }
        }

        /// <summary>
        /// The handlers are added with handledEventsToo set to true, so pointer events that the
        /// ListBoxItem already marked handled for its own selection still reach the panel.
        /// </summary>
        private static void RegisterListBoxItem(ListBoxItem item, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.GetNewValue<bool>())
            {
                item.Loaded += (_, _) =>
                {
                    var panel = item.FindAncestorOfType<ViewManagementPanel>();
                    if (panel != null)
                    {
                        item.AddHandler(PointerPressedEvent, panel.ListBoxItem_OnMouseDown, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
                        item.AddHandler(PointerReleasedEvent, panel.ListBoxItem_OnMouseUp, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
                    }
                };
            }
        }

        /// <summary>
        /// Shared by the added, removed and changed events; the event arguments are not used.
        /// </summary>
        private void ViewChanged(object sender, EventArgs e) => InvalidateRequerySuggested();

        /// <summary>
        /// Selects the active view's container in every tracked list box and scrolls to it, except
        /// in the favorites list and during a click-driven selection. A list that has no realized
        /// container for the item is skipped. A null active view leaves all selections unchanged.
        /// </summary>
        private void SetActiveView()
        {
            var selectedViewItem = _viewModel.ActiveView;
            if (selectedViewItem is null)
            {
                return;
            }

            foreach (var listBox in _listBoxes)
            {
                if (listBox.ContainerFromItem(selectedViewItem) is ListBoxItem listBoxItem)
                {
                    listBoxItem.IsSelected = true;
                    if (!listBox.Equals(FavoritesBox) && !_ignoreViewChange)
                    {
                        listBoxItem.BringIntoView();
                    }
                }
            }
        }

        /// <summary>
        /// Active view changes are marshalled synchronously onto the UI thread, since list
        /// selection must be changed there. The three capability properties feed command
        /// CanExecute, so they only trigger a requery.
        /// </summary>
        private void ViewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs? e)
        {
            switch (e!.PropertyName)
            {
                case nameof(ViewManagementPanelViewModel.ActiveView):
                    Dispatcher.UIThread.Invoke(SetActiveView);
                    break;
                case nameof(ViewManagementPanelViewModel.CanCreateViewInActiveDocument):
                case nameof(ViewManagementPanelViewModel.CanCreateViewWithCurrentSettings):
                case nameof(ViewManagementPanelViewModel.ViewInteractionsAreEnabled):
                    InvalidateRequerySuggested();
                    break;
            }
        }

        /// <summary>
        /// Restarting the timer debounces typing: entering three characters 100 ms apart gives one
        /// filter run, 200 ms after the third.
        /// </summary>
        private void SearchBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _searchTimer.Stop();
            _searchTimer.Start();
        }

        /// <summary>
        /// Stopping the timer makes each burst of typing filter once. Only tracked list boxes whose
        /// ItemsSource is a filtered collection view are filtered.
        /// </summary>
        private void FilterPresets(object sender, EventArgs e)
        {
            _searchTimer.Stop();

            // ViewFilter takes an object, so it is converted to the delegate type that the
            // filtered views expect.
            var filterHandler = (Func<ViewItemViewModel, bool>)ViewFilter;

            foreach (var box in _listBoxes.Select(listBox => listBox.ItemsSource).OfType<IFilteredCollectionView<ViewItemViewModel>>())
            {
                box.Filter(filterHandler);
            }
        }

        /// <summary>
        /// Items are cast directly, so any item that is not a ViewItemViewModel throws. The name is
        /// tested against the current search text.
        /// </summary>
        private bool ViewFilter(object obj) =>
            ViewItemViewModelAggregator.ViewPassesQueryFilter(((ViewItemViewModel)obj).Name, SearchBox.Text);

        private void ListBoxItem_OnMouseDown(object sender, PointerPressedEventArgs e)
        {
            if (sender is ListBoxItem listBoxItem)
            {
                // Stores the press per item; the matching release decides whether a view is
                // selected.
                _listBoxItemPointerPressed[listBoxItem] = e;
            }
        }

        private readonly Dictionary<ListBoxItem, PointerPressedEventArgs> _listBoxItemPointerPressed = new Dictionary<ListBoxItem, PointerPressedEventArgs>();

        /// <summary>
        /// Ignores releases that have no recorded press on the same item. A release on a Button
        /// inside the item returns before the entry is removed, so the item's own buttons never
        /// select the view. Only a single click selects: in a double click the first release
        /// selects, and the second press has ClickCount 2, so its release does nothing.
        /// </summary>
        private void ListBoxItem_OnMouseUp(object sender, PointerReleasedEventArgs e)
        {
            if (sender is ListBoxItem listBoxItem && _listBoxItemPointerPressed.TryGetValue(listBoxItem, out var pressedArgs))
            {
                if (e.Source is Visual clickSource && clickSource.GetSelfAndVisualAncestors().TakeWhile(v => v != sender).OfType<Button>().Any())
                {
                    return;
                }

                _listBoxItemPointerPressed.Remove(listBoxItem);

                if (pressedArgs?.ClickCount == 1)
                {
                    SelectViewFromListBoxItem(listBoxItem, e);
                }
            }
        }

        /// <summary>
        /// Items whose DataContext is not a view item are ignored. The flag brackets SelectView so
        /// that the resulting ActiveView change does not scroll the clicked list. The export is
        /// started but not awaited.
        /// </summary>
        private void SelectViewFromListBoxItem(ListBoxItem listBoxItem, RoutedEventArgs e)
        {
            if (listBoxItem.DataContext is not ViewItemViewModel vivm)
            {
                return;
            }

            _ignoreViewChange = true;
            _viewModel.SelectView(vivm);
            _ignoreViewChange = false;

            e.Handled = true;

            _viewModel.ExportSelectedViewAsync();
        }

        private void StartViewCreationCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // All three view model conditions must hold; each is also watched in
            // ViewModel_OnPropertyChanged, so this result is re-evaluated when any of them
            // changes.
            e.CanExecute = _viewModel.CanCreateViewInActiveDocument && _viewModel.CanCreateViewWithCurrentSettings && _viewModel.ViewInteractionsAreEnabled;
            e.Handled = true;
        }

        /// <summary>
        /// async void handler, so every exception is caught and shown here, because none can reach
        /// a caller. Focus returns to SingleView whether creation started or failed.
        /// </summary>
        private async void StartViewCreationCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                await _viewModel.StartEditingNewViewAsync();
                InvalidateRequerySuggested();
            }
            catch (Exception exception)
            {
                _logger.LogException(exception);
                ShowError(exception.GetUserFriendlyMessage() ?? Localization.ViewManagement.CreateView_GenericError_Body, Localization.ViewManagement.CreateView_Error_Title);
            }
            finally
            {
                SingleView.Focus();
            }

            e.Handled = true;
        }

        private void EditLightPreset_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var viewItemEditViewModel = _viewModel.EditingView;
            // Requires an active edit whose view is linked to a light preset; null EditingView
            // gives false through the null-conditional.
            e.CanExecute = IsEditingActive && viewItemEditViewModel?.LinkedLightPreset != null;

            e.Handled = true;
        }

        /// <summary>
        /// A cancellable prompt comes first; choosing Cancel keeps the current edit and leaves
        /// light management closed.
        /// </summary>
        private async void EditLightPreset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialogResult = await PromptForUnsavedChangesAsync(true);
            if (dialogResult == DialogResult.Cancel)
            {
                e.Handled = true;
                return;
            }

            // The flag is set before light management opens, as OnGuiModeChanging would set it for
            // that mode change.
            _switchToLightManagementRequested = true;
            await _viewModel.OpenLightManagementAsync();
            e.Handled = true;
        }

        private void CreateLightPreset_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The second check is already implied by IsEditingActive, which is false for a null
            // EditingView.
            e.CanExecute = IsEditingActive && _viewModel.EditingView is not null;

            e.Handled = true;
        }

        /// <summary>
        /// Same flow as EditLightPreset_Executed, but it does not set the light management flag
        /// itself.
        /// </summary>
        private async void CreateLightPreset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialogResult = await PromptForUnsavedChangesAsync(true);
            if (dialogResult == DialogResult.Cancel)
            {
                e.Handled = true;
                return;
            }

            await _viewModel.OpenLightManagementAsync();
            e.Handled = true;
        }

        /// <summary>
        /// Starts tracking the list box, applies the current search filter to its items, and
        /// selects the active view in it.
        /// </summary>
        private void ListBox_Loaded(ListBox listBox)
        {
            _listBoxes.Add(listBox);

            if (listBox.ItemsSource is IFilteredCollectionView<ViewItemViewModel> filteredView)
            {
                filteredView.Filter(ViewFilter);
            }

            SetActiveView();
        }

        /// <summary>
        /// Stops tracking and removes both panel handlers; the Loaded handler added in
        /// RegisterListBox registers them again if the list box loads once more.
        /// </summary>
        private void ListBox_Unloaded(object sender, EventArgs e)
        {
            if (sender is ListBox box)
            {
                _listBoxes.Remove(box);
                box.PropertyChanged -= ListBox_PropertyChanged;
                box.Unloaded -= ListBox_Unloaded;
            }
        }

        /// <summary>
        /// A replaced ItemsSource would otherwise show unfiltered items, so the new filtered view
        /// gets the filter at once.
        /// </summary>
        private void ListBox_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.Property == ItemsControl.ItemsSourceProperty)
            {
                if (sender is ListBox box && box.ItemsSource is IFilteredCollectionView<ViewItemViewModel> filteredView)
                {
                    filteredView.Filter(ViewFilter);
                }
            }
        }

        private void Open_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only a ViewItemViewModel parameter with editing enabled can be opened; any other
            // parameter, including null, disables the command.
            e.CanExecute = e is CanExecuteRoutedEventArgs { Parameter: ViewItemViewModel { EditingEnabled: true } };
            e.Handled = true;
        }

        /// <summary>
        /// Exceptions are logged but, unlike view creation, no error dialog is shown. Focus returns
        /// to SingleView in every case.
        /// </summary>
        private async void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e is CommandRoutedEventArgs { Parameter: ViewItemViewModel viewItemViewModel })
                {
                    await _viewModel.StartEditingAsync(viewItemViewModel);
                    InvalidateRequerySuggested();
                }
            }
            catch (Exception exception)
            {
                _logger.LogException(exception);
            }
            finally
            {
                SingleView.Focus();
            }

            e.Handled = true;
        }

        /// <summary>
        /// The prompt result is not used; the prompt itself stops editing unless the user cancels.
        /// </summary>
        private async void BrowseBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // await unsaved changes prompt in background
            await PromptForUnsavedChangesAsync(true);

            e.Handled = true;
        }

        /// <summary>
        /// A keep-alive scope holds off shutdown while the prompt runs. Each call first waits for
        /// the previous prompt, then starts its own and publishes a cancel-or-fault task for the
        /// next caller. After its own prompt finishes the shared task is reset to a completed one.
        /// </summary>
        public async Task<DialogResult> PromptForUnsavedChangesAsync(bool cancellable)
        {
            var keepAlive = _shutdownManager.BeginKeepAliveScope($"{nameof(ViewManagementPanel)}.{nameof(PromptForUnsavedChangesAsync)}");
            try
            {
                await _savePromptCancelledTask;
                var promptTask = PromptForUnsavedChangesInternalAsync();
                _savePromptCancelledTask = CancelPromptTask();
                var dialogResult = await promptTask;
                _savePromptCancelledTask = Task.FromResult(false);
                return dialogResult;

                // Completes with true when the prompt was cancelled or faulted, so a waiting
                // caller's await never throws because of an earlier prompt's failure.
                async Task<bool> CancelPromptTask()
                {
                    try
                    {
                        return await promptTask == DialogResult.Cancel;
                    }
                    catch
                    {
                        return true;
                    }
                }

                // The result defaults to Discard when no prompt is needed. If saving is required
                // but view storage cannot be reached, only a message is shown and the result stays
                // Discard.
                async Task<DialogResult> PromptForUnsavedChangesInternalAsync()
                {
                    try
                    {
                        var result = DialogResult.Discard;
                        if (SavePromptRequired && CanSave())
                        {
                            if (_viewModel.CanAccessViewStorage)
                            {
                                result = await DialogProvider.ShowSaveConfirmationDialogAsync(cancellable);
                            }
                            else
                            {
                                await DialogProvider.ShowUnableToSaveMessageBoxAsync();
                            }
                        }

                        // The save command runs synchronously, since Save_Executed pumps the
                        // dispatcher until its task ends. If CanSave is still true, unsaved
                        // changes remain, so the result becomes Cancel and editing continues.
                        // After a successful save CanSave is false, the result stays Save, and
                        // editing stops.
                        if (result == DialogResult.Save)
                        {
                            ApplicationCommands.Save.Execute(null, this);

                            // Handle abnormal situation where the save fails to bring the ViewModel back to a consistent
                            // behavior for the decision that the dialog has to check right after this code block
                            result = CanSave() ? DialogResult.Cancel : DialogResult.Save;
                        }

                        // A prompt that must not be cancelled cannot leave editing open, so Cancel
                        // is turned into Discard.
                        if (result == DialogResult.Cancel && !cancellable)
                        {
                            result = DialogResult.Discard;
                        }

                        // Any result other than Cancel ends the edit, including Discard when no
                        // prompt was shown.
                        if (result != DialogResult.Cancel)
                        {
                            _viewModel.StopEditing();
                        }

                        return result;
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e);
                        throw;
                    }
                }
            }
            finally
            {
                keepAlive?.Dispose();
            }
        }

        /// <summary>
        /// No prompt is needed when only the projection mode changed or when an error blocks all
        /// input.
        /// </summary>
        public bool SavePromptRequired =>
            _viewModel.EditingView is { ViewErrorBlocksAllInput: false, HasUnsavedChanges: true, HasOnlyProjectionModeChanged: false };

        private void CancelViewCreateOrEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _viewModel.EditingView is not null;
            e.Handled = true;
        }

        private void CancelViewCreateOrEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.StopEditing();
            e.Handled = true;
        }

        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSave();
            e.Handled = true;
        }

        /// <summary>
        /// Saving is blocked while there is no edit, while errors block saving or all input, or
        /// while a modal operation runs on the panel. A new view also needs a document that can
        /// take views. Otherwise saving depends only on unsaved changes.
        /// </summary>
        private bool CanSave()
        {
            var editingViewModel = _viewModel.EditingView;
            if (editingViewModel is null || editingViewModel.ErrorBlocksSave || editingViewModel.ViewErrorBlocksAllInput || ModalOperation.GetModalOperation(this) is not null)
            {
                return false;
            }

            if (_viewModel.EditingView.IsNew && !_viewModel.CanCreateViewInActiveDocument)
            {
                return false;
            }

            return _viewModel.EditingView.HasUnsavedChanges;
        }

        /// <summary>
        /// A null EditingView throws here. New views go through CreateViewAsync, and existing views
        /// are saved in place inside an editing-operation scope that is disposed in finally.
        /// </summary>
        private async void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if ((_viewModel.EditingView ?? throw new InvalidOperationException()).IsNew)
            {
                // Clears the search when the new view's name would not pass it, so the created
                // view is not hidden by the filter.
                if (!ViewItemViewModelAggregator.ViewPassesQueryFilter(_viewModel.EditingView.Name, SearchBox.Text))
                {
                    SearchBox.Text = string.Empty;
                }

                WrapTaskExecutionInModalOperation(CreateViewAsync(_viewModel.EditingView), Localization.ViewManagement.CreateView_Button);
            }
            else
            {
                var keepAlive = _eltadorViewDataManager.BeginEditingOperation();
                try
                {
                    var saveTask = _viewModel.SaveViewAsync(_viewModel.EditingView);
                    WrapTaskExecutionInModalOperation(saveTask, Localization.Miscellaneous.Generic_Save_Button);
                    // Awaiting does not block here, because
                    // WrapTaskExecutionInModalOperation has already pumped the dispatcher until
                    // saveTask finished. A faulted save rethrows its original exception, which the
                    // catches below handle.
                    var failedProperties = await saveTask;

                    // Properties that failed to save are merged with those the view now reports as
                    // locked, marked as errors on the edit and listed to the user. With no
                    // failures, BrowseBack runs; since nothing is unsaved then, its prompt shows
                    // no dialog and ends editing.
                    if (failedProperties.Any())
                    {
                        // Properties that were propagated without error but failed to be applied to the native view. This may
                        // be a transient issue e.g. a read-only view that becomes editable again after unselecting it.
                        var lockedProperties = await _viewModel.EditingView.View.GetLockedPropertiesAsync();
                        if (lockedProperties.Any())
                        {
                            // Reinitialize hash for resilience, so we can tolerate a mutable enumerable from our less trustworthy components
                            var failedPropertiesHash = new HashSet<ViewProperty>(failedProperties);
                            Array.ForEach(lockedProperties, lp => failedPropertiesHash.Add(lp));
                            failedProperties = failedPropertiesHash;
                        }

                        _viewModel.EditingView.SetErrorState(failedProperties);
                        ShowPropertySaveErrorPrompt(failedProperties);
                    }
                    else
                    {
                        // No changes remain after the save, so the prompt behind BrowseBack
                        // returns Discard without a dialog and stops editing.
                        NavigationCommands.BrowseBack.Execute(null, this);
                    }
                }
                catch (Eltador.Cad.Documents.DocumentClosedException ex)
                {
                    _logger.LogException(ex);
                    ShowError(
                        string.Format(Localization.Commands.Shared_Error_DocumentClosed, Localization.Miscellaneous.Generic_Save_Button, ex.Document.Name),
                        Localization.ViewManagement.EditingView_Title);
                }
                catch (Exception exception)
                {
                    _logger.LogException(exception);
                    ShowError(Localization.ViewManagement.SaveView_GenericError_Body, Localization.ViewManagement.SavingError_Title);
                }
                finally
                {
                    keepAlive?.Dispose();
                }
            }
        }

        /// <summary>
        /// Errors are turned into dialogs here, so these cases do not fault the task that
        /// WrapTaskExecutionInModalOperation waits on. BrowseBack runs inside the editing-operation
        /// scope, before it is disposed.
        /// </summary>
        private async Task CreateViewAsync(ViewItemEditViewModel source)
        {
            try
            {
                using (_eltadorViewDataManager.BeginEditingOperation())
                {
                    await _viewModel.CreateViewAsync(source);
                    NavigationCommands.BrowseBack.Execute(null, this);
                }
            }
            catch (Eltador.Cad.Documents.DocumentClosedException ex)
            {
                _logger.LogException(ex);
                ShowError(
                    string.Format(Localization.Commands.Shared_Error_DocumentClosed, Localization.Miscellaneous.Generic_Create_Button, ex.Document.Name),
                    Localization.ViewManagement.CreateView_Error_Title);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception);
                ShowError(exception.GetUserFriendlyMessage() ?? Localization.ViewManagement.CreateView_GenericError_Body, Localization.ViewManagement.CreateView_Error_Title);
            }
        }

        /// <summary>
        /// While the modal operation is set, CanSave returns false, so a second save cannot start.
        /// The dispatcher is pumped until the task ends, which makes this call block while the UI
        /// keeps working.
        /// </summary>
        private void WrapTaskExecutionInModalOperation(Task task, string title)
        {
            ModalOperation.SetModalOperation(this, new ModalOperation(title, new ProgressBar { IsIndeterminate = true }));

            EltadorApp.RunDispatcherUntilTaskCompletes(task);

            ModalOperation.ClearModalOperation(this, null);
        }

        /// <summary>
        /// Assumes the visual root is an EltadorWindow; the dialog is shown without awaiting it.
        /// </summary>
        private void ShowError(object content, string title) => ((EltadorWindow)VisualRoot).ShowAsync(title, content, builder => builder.WithOkButton());

        /// <summary>
        /// Lists each failed property in enum order with a numbered bullet. A property without a
        /// message text throws NotSupportedException while the list is built.
        /// </summary>
        private void ShowPropertySaveErrorPrompt(IEnumerable<ViewProperty> properties)
        {
            static string GetErrorTextByProperty(ViewProperty p) => p switch
            {
                ViewProperty.Name => Localization.ViewManagement.SavingError_Name_Text,
                ViewProperty.Camera => Localization.ViewManagement.SavingError_Camera_Text,
                ViewProperty.ProjectionMode => Localization.ViewManagement.SavingError_ProjectionMode_Text,
                ViewProperty.SunPosition => Localization.ViewManagement.SavingError_SunPosition_Text,
                _ => throw new NotSupportedException()
            };

            var errorContent = new StackPanel
            {
                Width = 424,
                Children =
                {
                    new TextBlock
                    {
                        Text = Localization.ViewManagement.SavingError_Body_LeadingText,
                        TextWrapping = TextWrapping.Wrap
                    },
                    new BulletedList
                    {
                        BulletType = BulletType.Numeric,
                        ItemsSource = properties.OrderBy(p => p).Select(GetErrorTextByProperty).ToList()
                    },
                    new TextBlock
                    {
                        Text = Localization.ViewManagement.SavingError_Body_TrailingText,
                        TextWrapping = TextWrapping.Wrap
                    }
                }
            };

            ShowError(errorContent, Localization.ViewManagement.SavingError_Title);
        }

        /// <summary>
        /// Posted rather than run inline, so the requery of the top level runs after the current
        /// handler returns.
        /// </summary>
        private void InvalidateRequerySuggested() =>
            Dispatcher.UIThread.Post(() => RoutedCommand.InvalidateRequerySuggested(TopLevel.GetTopLevel(this)));

        /// <summary>
        /// When the panel is not loaded, nothing is shown and the task completes at once.
        /// </summary>
        async Task IViewManagementDialogProvider.ShowUnableToSaveMessageBoxAsync()
        {
            if (IsLoaded)
            {
                await ((EltadorWindow)VisualRoot).ShowAsync(Localization.ViewManagement.CadViews_Manage_Title, Localization.ViewManagement.View_SaveError_ApplicationClosed_Body, builder => builder.WithOkButton());
            }
        }

        /// <summary>
        /// The Cancel button is added only when the prompt is cancellable.
        /// </summary>
        Task<DialogResult> IViewManagementDialogProvider.ShowSaveConfirmationDialogAsync(bool cancellable) =>
            ((EltadorWindow)VisualRoot).ShowAsync(
                Localization.ViewManagement.EditingView_UnsavedChanges_Title,
                Localization.ViewManagement.EditingView_UnsavedChanges_Body,
                builder => builder
                    .WithSaveButton()
                    .WithDiscardButton()
                    .WithCancelButton(null, bb => bb.OnCondition(cancellable)));
    }
}
