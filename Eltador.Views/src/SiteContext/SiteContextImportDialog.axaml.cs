using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Documents;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.ViewModels.SiteContext;
#pragma warning disable XAML2000
#pragma warning disable AV1708
#nullable enable

namespace Eltador.Views.SiteContext;

public partial class SiteContextImportDialog : EltadorWindow
{
    public static RoutedCommand ImportCommand { get; } = new("Import");
    
    public SiteContextImportDialogViewModel ViewModel;
    
    private readonly Func<IProgressInfo> _progressInfoFactory;
    private readonly IRendererProgressOverlay _rendererProgressOverlay;
    private readonly IShutdownManager _shutdownManager;
    private readonly IRendererActiveDocumentObserver _rendererActiveDocumentObserver;
    private readonly ICadDocuments _cadDocuments;
    
    private EltadorWindow? _originalOwner;
    
    private CancellationTokenSource? _importCancellationTokenSource;
    
    public SiteContextImportDialog()
    {
        ViewModel = AvaloniaContext.Current.Resolve<SiteContextImportDialogViewModel>();
        DataContext = ViewModel;
        
        AvaloniaContext.Current.Resolve(out _progressInfoFactory);
        AvaloniaContext.Current.Resolve(out _rendererProgressOverlay);
        AvaloniaContext.Current.Resolve(out _shutdownManager);
        AvaloniaContext.Current.Resolve(out _rendererActiveDocumentObserver);
        AvaloniaContext.Current.Resolve(out _cadDocuments);
        
        ViewModel.QueryError += WeakEventHandler.Build<UnobservedTaskExceptionEventArgs>(
            OnQueryError,
            this,
            handler => ViewModel.QueryError -= handler
        );
        
        InitializeComponent();
        this.InstallHyperlinkButtonUriNavigation();
        SearchBox.AddHandler(PointerPressedEvent, SearchBox_PointerPressed, RoutingStrategies.Bubble);
        SuggestionList.ContainerPrepared += SuggestionList_ContainerPrepared;
        PropertyChangedWeakEventManager.AddHandler(ViewModel, OnViewModelPropertyChanged, this);
        
        PropertyChangedWeakEventManager.AddHandler(
            ViewModel.Parameters,
            (_, _) => GeoLocationTextBlock.UpdateLayout(),
            this,
            nameof(SiteContextImportParameters.CurrentGeoLocation)
        );
        
        PropertyChangedWeakEventManager.AddHandler(_rendererActiveDocumentObserver, RendererActiveDocumentObserver_OnPropertyChanged, this);
    }

    private void RendererActiveDocumentObserver_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // IsSourceAccessible being null counts as not accessible, so the dialog closes when the
        // active document changes to none. The close is posted so that it runs after the
        // property-change notification has finished.
        if (e.PropertyName == nameof(IRendererActiveDocumentObserver.Source)
            && !_rendererActiveDocumentObserver.IsSourceAccessible.GetValueOrDefault())
        {
            Dispatcher.UIThread.Post(Close);
        }
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        // The owner is remembered so that the dialog can be shown again after the import hid it.
        // Owners that are not a EltadorWindow fall back to a plain Show().
        if (Owner is EltadorWindow owner)
        {
            _originalOwner = owner;
        }
    }

    /// It is possible that the dialog is initially created with an owner that needs to be wound down, or is used to configure settings, that should not persist.
    /// => In this situation, the dialog can be closed and potentially re-opened at a later point.
    /// => To avoid lingering issues, this method should be used whenever re-opening the already-shown dialog. The variant that initial opens the dialog should use ShowDialog(owner) directly!
    private void ShowWithOriginalOwner()
    {
        try
        {
            // This method is typically called after an await, so the window can be closed at this point already
            if (_originalOwner != null)
            {
                // ShowDialog must be used even if a 'modeless' dialog is required, to prevent issues related to updating or overlaying other windows
                ShowDialog(_originalOwner);
            }
            else
            {
                Show();
            }
        }
        catch (InvalidOperationException) {}
    }

    private void SearchBox_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // This re-opens the suggestions popup when it was dismissed by a click but the view model
        // still wants it open.
        if (sender is SearchBox && ViewModel.IsSearchBoxPopupOpen && !SearchBoxPopup.IsOpen)
        {
            SearchBoxPopup.SetCurrentValue(Popup.IsOpenProperty, ViewModel.IsSearchBoxPopupOpen);
        }
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(ViewModel.ImportDisabledReason):
                RoutedCommand.InvalidateRequerySuggested();
                break;
            case nameof(ViewModel.Address):
                // The address is updated before the suggestions, so it could be the case that we end up displaying
                // an address without any other related details, such as the city and country.
                // For instance, cancelling the search query after a coordinates search would have us display just
                // the two coordinates with the rest empty, instead of displaying the previously-imported address.
                // The window rendering/layout seems to cause the discrepancy, so given that it isn't reliant on the
                // suggestions being updated, we can simply move it to the end of the dispatch queue to update it later.
                Dispatcher.UIThread.Post(UpdateAddressText);
                break;
        }
    }

    private void UpdateAddressText()
    {
        var address = ViewModel.Address;
        AddressTextBlock.Inlines?.Clear();
        if (address is null) return;

        if (address.Road != null)
        {
            AddressTextBlock.Inlines?.Add(FormatStreetAddress());
            AddressTextBlock.Inlines?.Add(Environment.NewLine);
        }

        string? cityData = null;
        // A true result with an empty cityData still adds a line break, which keeps the country on
        // its own line.
        if (GeocodingResultParser.TryGetCityData(address, ref cityData))
        {
            if (!string.IsNullOrEmpty(cityData))
            {
                AddressTextBlock.Inlines?.Add(cityData);
            }
            AddressTextBlock.Inlines?.Add(Environment.NewLine);
        }

        if (address.Country != null)
        {
            AddressTextBlock.Inlines?.Add(new Run(address.Country ?? "") { FontSize = 12 });
        }

        Run FormatStreetAddress() => address.Housenumber == null
            ? new Run(address.Road ?? "")
            : new Run(address.Housenumber + " " + address.Road);
    }

    private void SuggestionList_ContainerPrepared(object? sender, ContainerPreparedEventArgs e)
    {
        // Containers are recycled, so the class works as a marker that stops the click handler
        // from being added twice to the same container.
        if (!e.Container.Classes.Contains("isItemClickedEventAdded"))
        {
            e.Container.Classes.Add("isItemClickedEventAdded");
            e.Container.AddHandler(PointerPressedEvent, OnItemClicked, RoutingStrategies.Bubble, true);
        }
    }

    private void OnItemClicked(object? sender, PointerPressedEventArgs e)
    {
        if (sender is ListBoxItem item && item.DataContext is AddressSuggestionViewModel viewModel)
        {
            // The popup closes under the pressed pointer; its capture would swallow the next click.
            e.Pointer.Capture(null);
            ViewModel.ApplySearchSuggestion(viewModel.GeoLocationAddress);
        }
    }

    private async void OnQueryError(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        SystemSounds.PlayAlert();
        await MessageBox.ShowAsync
        (
            this,
            Localization.SiteContext.QueryError_Title,
            Localization.SiteContext.QueryError_Body,
            b => b.WithOkButton()
        );
    }

    private void ApplyQuery_Execute(object? sender, ExecutedRoutedEventArgs e)
    {
        ApplyQuery();
    }

    private void ApplyQuery()
    {
        if (!TryApplyingSearchSuggestion())
        {
            ViewModel.ApplyQuery();
        }
    }
    
    private bool TryApplyingSearchSuggestion()
    {
        // Enter either takes the selected suggestion or runs a fresh query. It only imports once a
        // result has set ImportDisabledReason to null.
        if (SuggestionList.Items.Count > 0)
        {
            AddressSuggestionViewModel? viewModel = SuggestionList.SelectedItem as AddressSuggestionViewModel;
            if (viewModel != null)
            {
                ViewModel.ApplySearchSuggestion(viewModel.GeoLocationAddress);
                return true;
            }
        }
        
        return false;
    }

    private void SuggestionList_OnDataContextChanged(object? sender, EventArgs e)
    {
        // The first suggestion is preselected, so Enter applies it without the user having to move
        // the selection.
        SuggestionList.SelectedIndex = 0;
    }

    private void SuggestionList_OnPreviewKeyDown(object? sender, KeyEventArgs e)
    {
        // Tab counts as confirming, like Enter. Up and Down stop at the ends of the list instead
        // of wrapping, and they are marked handled so that the popup's own navigation does not
        // move the selection a second time.
        if (e.Key == Key.Enter || e.Key == Key.Tab)
        {
            ApplyQuery();
            return;
        }
        
        // With no selection there is nothing to move from, so Up and Down are left to the default
        // handling.
        if(SuggestionList.SelectedItem == null) return;
        
        if(e.Key == Key.Up && SuggestionList.SelectedIndex > 0)
        {
            SuggestionList.SelectedIndex--;
            SuggestionList.ScrollIntoView(SuggestionList.SelectedItem);
            e.Handled = true;
            return;
        }
        if(e.Key == Key.Down && SuggestionList.SelectedIndex < SuggestionList.Items.Count - 1)
        {
            SuggestionList.SelectedIndex++;
            SuggestionList.ScrollIntoView(SuggestionList.SelectedItem);
            e.Handled = true;
            return;
        }
    }

    private void Import_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        // Both command bindings share this check, so the search and the import are enabled
        // together.
        e.CanExecute = ViewModel.ImportDisabledReason is null;
    }

    /// <summary>
    /// Saves the window state up front because the import minimizes the dialog. Every error path
    /// sets this state back before the dialog is shown again.
    /// </summary>
    private async void Import_Executed(object? sender, ExecutedRoutedEventArgs _)
    {
        var restoreState = WindowState;
        
        var targetDocument = _rendererActiveDocumentObserver.Source;
        var cancellationReason = (string?) null;
        // The third argument records why the import stopped, so the OperationCanceledException
        // handler can show the "document closed" message instead of closing without a word.
        var documentAccess = new DocumentAccess(targetDocument, MakeDocumentAccessiblePromptAsync, () => cancellationReason = Localization.SiteContext.Import_DocumentClosed_Body);
        
        try
        {
            IProgressInfo? progressInfo = null;
            _importCancellationTokenSource = new();
            try
            {
                // These handlers are only attached while an import is running, and the finally
                // block always detaches them. Both handlers cancel through
                // _importCancellationTokenSource, which is null once the import ends.
                _shutdownManager.ShutdownRequested += OnShutdownRequested;
                _cadDocuments.DocumentClosed += OnDocumentClosed;
                _cadDocuments.DocumentAccessChanged += OnDocumentAccessChanged;

                async Task PerformImportAsync()
                {
                    progressInfo = _progressInfoFactory();
                    progressInfo.SetProgress(0, Localization.SiteContext.Import_Progress_Title, null);
                    progressInfo.SetCancellationTokenSource(_importCancellationTokenSource);
                    _rendererProgressOverlay.ShowProgress(progressInfo);
                    
                    // The dialog is hidden and minimized while the renderer overlay shows
                    // progress. Every later path that shows the dialog must first set WindowState
                    // back and go through ShowWithOriginalOwner.
                    Hide();
                    WindowState = WindowState.Minimized;

                    await ViewModel.ImportAsync(progressInfo, documentAccess, _importCancellationTokenSource.Token);
                }
                
                try
                {
                    await PerformImportAsync();
                }
                catch (ElevationException)
                {
                    // The first attempt's progress is completed here so that a retry does not
                    // leave it on the overlay. The retry creates a fresh IProgressInfo, and the
                    // finally block completes only that last one.
                    progressInfo?.Complete();
                    WindowState = restoreState;
                    ShowWithOriginalOwner();
                    if (await MessageBox.ShowAsync(
                            this,
                            Localization.SiteContext.NoElevationData_Error_Title,
                            Localization.SiteContext.NoElevationData_Error_Body,
                            static b => b.WithOkButton(Localization.Miscellaneous.Generic_Continue_Button).WithCancelButton(),
                            MessageBox.WarningIcon,
                            "avares://Eltador.AvaloniaTheme/Resources/eltador.ico"
                        )
                        != DialogResult.Ok)
                    {
                        // If the user declines, the dialog stays open and visible. Close() is
                        // skipped, but the finally block still detaches the handlers.
                        return;
                    }
                    
                    // Continuing after missing elevation data turns topography off on the shared
                    // Parameters object, so the change stays for later imports from this dialog.
                    ViewModel.Parameters.ImportTopography = false;
                    await PerformImportAsync();
                }
                
                Close();
            }
            catch (DocumentClosedException)
            {
                cancellationReason = Localization.SiteContext.Import_DocumentClosed_Body;
                _importCancellationTokenSource.Cancel();
                // A closed document becomes a cancellation, so the outer handler shows the reason
                // and closes the dialog instead of showing the exception's message.
                throw new OperationCanceledException();
            }
            finally
            {
                // This finalization must take place in the finally clause, so that it is awaited before the dialog closes
                // Otherwise, if the dialog is closed after the task schedule is resumed but before the UI is updated,
                // we will end up with False Positives regarding cancelled actions being performed on a disposed document
                _shutdownManager.ShutdownRequested -= OnShutdownRequested;
                _cadDocuments.DocumentClosed -= OnDocumentClosed;
                _cadDocuments.DocumentAccessChanged -= OnDocumentAccessChanged;
                // After this the field is null, so a shutdown or document event that arrives late
                // cancels nothing instead of touching a disposed source.
                _importCancellationTokenSource.Dispose();
                _importCancellationTokenSource = null;
                
                progressInfo?.Complete();
            }
        }
        catch (OperationCanceledException)
        {
            // A cancellation with no reason, such as a shutdown request or the user cancelling the
            // progress, closes the dialog without a message.
            if (cancellationReason != null)
            {
                await ShowErrorDialog(restoreState, cancellationReason);
            }
            Close();
        }
        catch (Exception error)
        {
            await ShowErrorDialog(restoreState, error.Message);
        }
        
        void OnShutdownRequested(object? sender2, EventArgs e2) => _importCancellationTokenSource?.Cancel();
        void OnDocumentClosed(object? sender2, DocumentClosedEventArgs e2)
        {
            if (e2.Document == targetDocument)
            {
                cancellationReason = Localization.SiteContext.Import_DocumentClosed_Body;
                _importCancellationTokenSource?.Cancel();
            }
        }
        // This is async void because it is an event handler, so every exception it can raise must
        // be caught inside it.
        async void OnDocumentAccessChanged(object? sender2, DocumentAccessChangedEventArgs e2)
        {
            // Only events that concern the target document matter. If the document is still
            // accessible, nothing is done.
            var document = e2.Documents.FirstOrDefault(d => d == targetDocument);
            if (document == null || document.IsAccessible) return;
            
            try
            {
                // This waits until the document is accessible again, and may ask the user through
                // MakeDocumentAccessiblePromptAsync. If the token is cancelled or the user
                // declines, the whole import is cancelled.
                await documentAccess.WaitForAccessibilityAsync(_importCancellationTokenSource.Token);
            }
            // Squelch OperationCanceledException while handling it to avoid an UnhandledException event from being called without a handler (no Observe chain)
            catch (OperationCanceledException)
            {
                _importCancellationTokenSource?.Cancel();
            }
        }
        
        async Task ShowErrorDialog(WindowState windowState, string message)
        {
            WindowState = windowState;
            ShowWithOriginalOwner();
            await MessageBox.ShowAsync(
                this,
                Localization.SiteContext.Import_ImportFailed_Title,
                message,
                static b => b.WithOkButton(),
                MessageBox.ErrorIcon
            );
        }
    }

    private async Task<bool> MakeDocumentAccessiblePromptAsync()
    {
        // The prompt needs a visible owner. If the dialog was hidden for the import, it is shown
        // only for the prompt and hidden again afterwards, so the import stays in the background.
        bool wasDialogClosed = !IsVisible;
        var hiddenWindowState = WindowState;
        if (wasDialogClosed)
        {
            WindowState = WindowState.Normal;
            ShowWithOriginalOwner();
        }
        
        bool makeAccessibleChoice = await MessageBox.ShowAsync
        (
            this,
            Localization.SiteContext.Import_ImportSuspended_Title,
            Localization.SiteContext.Import_ImportSuspended_Body,
            static b => b.WithOkButton(Localization.Miscellaneous.Generic_Continue_Button).WithCancelButton()
        ) == DialogResult.Ok;
        
        if (wasDialogClosed)
        {
            Hide();
            WindowState = hiddenWindowState;
        }
        
        return makeAccessibleChoice;
    }
}
