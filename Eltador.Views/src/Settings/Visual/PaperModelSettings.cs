using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Hmd;
using Eltador.Localization;
using Eltador.ViewModels;
using Eltador.ViewModels.PaperModel;
using Eltador.ViewModels.Settings.Visual;

namespace Eltador.Views.Settings.Visual;

/// <summary>
/// A class that represents the 'Paper model settings' settings page.
/// </summary>
public partial class PaperModelSettings : UserControl
{
    #region Constants and Fields

    public static readonly RoutedCommand CustomSelectionCommand = new RoutedCommand("CustomSelection", null);

    public static readonly RoutedCommand RemoveSelectionCommand = new RoutedCommand("RemoveSelection", null);

    public static readonly RoutedCommand ClearSelectionCommand = new RoutedCommand("ClearSelection", null);

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PaperModelSettings"/> class.
    /// </summary>
    public PaperModelSettings()
    {
        InitializeComponent();

        // Restores the expanded state kept in _isExpanded, which OnExpanderToggled updates.
        Expander.IsExpanded = _isExpanded;

        // Everything resolved here is used unchecked by the handlers below, so resolution must
        // succeed before any of them run.
        AvaloniaContext.Current.Resolve(out _cadEnvironment!);
        AvaloniaContext.Current.Resolve(out _applicationState!);
        AvaloniaContext.Current.Resolve(out _hmdState!);
        AvaloniaContext.Current.Resolve(out _shutdownManager!);
        AvaloniaContext.Current.Resolve(out _viewModel!);

        // Weak handlers keep the long-lived application state from holding this page alive; the
        // lambda unsubscribes once the page is collected.
        _applicationState!.GuiModeChanged += WeakEventHandler.Build<GuiModeChangedEventArgs>(OnGuiModeChanged, this, eventHandler => _applicationState.GuiModeChanged -= eventHandler);
        _applicationState.GuiModeAvailabilityChanged += WeakEventHandler.Build<GuiModeAvailabilityChangedEventArgs>(OnGuiModeAvailabilityChanged, this, eventHandler => _applicationState.GuiModeAvailabilityChanged -= eventHandler);

        PropertyChangedWeakEventManager.AddHandler(_hmdState!, OnHmdStateChanged, this, new[] { nameof(IHmdState.IsEnabled) });

        // The asset selection can't be used when using the Rhino 7 integration because we don't support sub-object picking
        // with that integration. This is a temporary solution until we add support for this in all our integrations.
        AssetSelectionPanel.IsEnabled = _cadEnvironment!.HostCad != Cad.HostCad.Rhino || !_cadEnvironment.CadVersionInformation.ToInformationalString().StartsWith("Rhino 7");

        // Setup the data context instead of relying on the implicit data context from the parent view.
        // Otherwise the settings window does not have a data context when the window is restored from a collapsed state.
        DataContext = _viewModel;
    }

    /// <inheritdoc/>
    protected override void OnLoaded(RoutedEventArgs eventArgs)
    {
        base.OnLoaded(eventArgs);

        // The window references are captured only while the page is loaded and cleared on unload,
        // so showing and hiding does nothing when the page is not in a window.
        _settingsWindow = EltadorWindow.GetWindow(this);
        _ownerWindow = _settingsWindow?.Owner as EltadorWindow;
    }

    /// <inheritdoc/>
    protected override void OnUnloaded(RoutedEventArgs eventArgs)
    {
        base.OnUnloaded(eventArgs);

        _settingsWindow = null;
        _ownerWindow = null;
    }

    #endregion

    #region Settings window

    private void ShowSettingsWindow()
    {
        // Without a loaded window there is nothing to restore.
        if (_settingsWindow is null)
        {
            return;
        }

        // Set the owner window again to make sure the settings window is shown as a child window of the main Eltador window.
        // Otherwise the settings window would not be correctly applied again when it is restored from a collapsed state.
        if (_ownerWindow is not null)
        {
            _settingsWindow.Show(_ownerWindow);
        }
        else
        {
            _settingsWindow.Show();
        }
    }

    private void HideSettingsWindow()
    {
        _settingsWindow?.Hide();
    }

    #endregion

    #region Callbacks

    private void OnExpanderToggled(object? sender, RoutedEventArgs eventArgs)
    {
        if (sender is Expander expander)
        {
            _isExpanded = expander.IsExpanded;
        }
    }

    private void OnGuiModeChanged(object? sender, GuiModeChangedEventArgs eventArgs)
    {
        // During shutdown, mode changes must not show or hide the settings window.
        if (_shutdownManager.IsShutdownRequested)
        {
            return;
        }

        // The settings window is hidden while the user picks objects in the viewport, and shown
        // again only when leaving custom selection mode, not on other mode switches.
        if (eventArgs.NewMode == GuiMode.CustomSelection)
        {
            HideSettingsWindow();
        }
        else if (eventArgs.OldMode == GuiMode.CustomSelection)
        {
            ShowSettingsWindow();
        }

        // We need to re-evaluate all command states, since the custom selection mode can be entered from every other mode.
        RoutedCommand.InvalidateRequerySuggested();
    }

    private void OnGuiModeAvailabilityChanged(object? sender, GuiModeAvailabilityChangedEventArgs eventArgs)
    {
        if (eventArgs.Mode == GuiMode.CustomSelection)
        {
            // We need to re-evaluate all command states, since the custom selection mode can be entered from every other mode.
            RoutedCommand.InvalidateRequerySuggested();
        }
    }

    private void OnHmdStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
    {
        // We need to re-evaluate all command states, since the custom selection mode can be entered from every other mode.
        RoutedCommand.InvalidateRequerySuggested();
    }

    private void OnSearchBoxGotFocus(object? sender, GotFocusEventArgs eventArgs)
    {
        SearchPopup.Open();
    }

    private void OnSearchBoxLostFocus(object? sender, RoutedEventArgs eventArgs)
    {
        // Closing the popup also drops the search text, so the next focus starts with an empty
        // search.
        SearchPopup.Close();
        SearchBox.Clear();
    }

    private void OnSearchItemPointerReleased(object? sender, PointerReleasedEventArgs eventArgs)
    {
        if (eventArgs.Source is Control control && control.DataContext is PaperModelAssetViewModel asset)
        {
            // The asset is identified by its variant and persistent ids, the same pair
            // RemoveAssetSelection receives.
            _viewModel.AddAssetSelection(asset.VariantId, asset.PersistentIds);

            // We need to re-evaluate all command states, since a new selection has been added.
            RoutedCommand.InvalidateRequerySuggested();
        }

        // Set the keyboard focus to a control in the selection so that the user can browse through the selection
        // with the keyboard. Set the focus asynchronously so that the operation happens after the popup is closed.
        Dispatcher.UIThread.Post(() => SelectionItemsControl.Focus());
    }

    private void OnCustomSelectionCanExecute(object? sender, CanExecuteRoutedEventArgs eventArgs)
    {
        // Custom selection is offered only from idle mode and while the headset state is disabled;
        // OnHmdStateChanged requeries when IsEnabled changes.
        eventArgs.CanExecute = !_hmdState.IsEnabled && _applicationState.GuiMode == GuiMode.Idle && _applicationState.CanEnterGuiMode(GuiMode.CustomSelection);
    }

    private void OnCustomSelectionExecute(object? sender, ExecutedRoutedEventArgs eventArgs)
    {
        // The returned task is discarded; the mode change is reported back through
        // OnGuiModeChanged.
        _ = _applicationState.TryEnterGuiModeAsync(GuiMode.CustomSelection);
    }

    private void OnRemoveSelectionCanExecute(object? sender, CanExecuteRoutedEventArgs eventArgs)
    {
        // Only items bound to an asset can be removed, so the command is disabled elsewhere.
        eventArgs.CanExecute = eventArgs.Source is Control control && control.DataContext is PaperModelAssetViewModel;
    }

    private void OnRemoveSelectionExecute(object? sender, ExecutedRoutedEventArgs eventArgs)
    {
        if (eventArgs.Source is Control control && control.DataContext is PaperModelAssetViewModel asset)
        {
            _viewModel.RemoveAssetSelection(asset.VariantId, asset.PersistentIds);

            // We need to re-evaluate all command states, since a selection has been removed.
            RoutedCommand.InvalidateRequerySuggested();
        }
    }

    private void OnClearSelectionCanExecute(object? sender, CanExecuteRoutedEventArgs eventArgs)
    {
        // Clearing is offered only when at least one asset is selected.
        eventArgs.CanExecute = _viewModel.SelectedAssets.Count > 0;
    }

    private void OnClearSelectionExecute(object? sender, ExecutedRoutedEventArgs eventArgs)
    {
        EltadorWindow eltadorWindow = EltadorWindow.GetWindow(this);

        string title = VisualSettings.Rendering_PaperModel_ClearAll_Title;
        string body = VisualSettings.Rendering_PaperModel_ClearAll_Body;
        string buttonText = VisualSettings.Rendering_PaperModel_ClearAll_Button;

        // Open a message box to ask the user whether the whole selection should be cleared.
        MessageBox.ShowAsync(eltadorWindow, title, body, builder => builder
                .WithOkButton(buttonText)
                .WithCancelButton(), uiReferenceElement: null, helpTopic: "").ContinueWith(task =>
            {
                // Only an explicit Ok clears the selection; a failed dialog task or Cancel leaves
                // it untouched. Continuing on the UI synchronization context keeps the view model
                // and command updates on the UI thread.
                if (task.IsCompletedSuccessfully && task.Result == DialogResult.Ok)
                {
                    _viewModel.ClearAssetSelection();

                    // We need to re-evaluate all command states, since a the selection has been cleared.
                    RoutedCommand.InvalidateRequerySuggested();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    private void OnCheckBoxToggling(object? sender, System.ComponentModel.CancelEventArgs eventArgs)
    {
        // Only check boxes tagged with a category take part in the confirmation; others toggle
        // normally.
        if (sender is not CheckBox checkBox)
        {
            return;
        }

        if (checkBox.Tag is not PaperModelFilterCategories category)
        {
            return;
        }

        // The handler runs before the toggle takes effect, so IsChecked still holds the old state;
        // anything but false means the box is being unchecked. Cancelling stops the change until
        // the user confirms, and setting IsChecked to false after confirmation runs this handler
        // again, where the box is already false and the dialog is skipped.
        if (checkBox.IsChecked is not false)
        {
            // The user has requested to remove the category. In case there are any selected assets, ask the user
            // whether the whole category should be removed.
            if (_viewModel.HasAnyAssetsSelected(category))
            {
                // Cancel synchronously, because the dialog result arrives later; otherwise the
                // category would be dropped before the user answers.
                eventArgs.Cancel = true;

                EltadorWindow eltadorWindow = EltadorWindow.GetWindow(this);

                string categoryName = PaperModelConstants.GetCategoryName(category);
                string title = VisualSettings.Rendering_PaperModel_ResetCategory_Title;
                string body = string.Format(VisualSettings.Rendering_PaperModel_ResetCategory_Body, categoryName);
                string buttonText = VisualSettings.Rendering_PaperModel_ResetCategory_Button;

                // Open a message box to ask the user whether the category and its selected assets should be removed.
                MessageBox.ShowAsync(eltadorWindow, title, body, builder => builder
                    .WithOkButton(buttonText)
                    .WithCancelButton(), uiReferenceElement: null, helpTopic: "").ContinueWith(task =>
                {
                    // A faulted or cancelled dialog task counts as a refusal, so the category
                    // stays checked. The continuation runs on the captured UI context, which
                    // setting the check box requires.
                    if (task.IsCompletedSuccessfully && task.Result == DialogResult.Ok)
                    {
                        // By setting the check box to 'false' here we remove the category and let it do the clearing
                        // of the available assets in the view model.
                        checkBox.IsChecked = false;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
    }

    #endregion
}
