using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.Collaboration;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.Views.Collaboration;

/// <summary>
/// A login panel and account selector for collaboration account information
/// </summary>
public partial class CollaborationSettingsWindow : DialogWindow
{
    /// <summary>
    /// Calls to cancel this local field when closing this view or when the authentication process has finished
    /// </summary>
    private CancellationTokenSource _authenticationCancellation;

    public static readonly RoutedCommand LogoutCommand = new RoutedCommand("Logout");

    public CollaborationSettingsViewModel ViewModel { get; }

    public bool ChoseSave { get; private set; }

    public CollaborationSettingsWindow(CollaborationSettingsViewModel viewModel)
    {
        DataContext = ViewModel = viewModel;
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Interrupts a login still in progress; its OperationCanceledException is swallowed, so
        // closing shows no error.
        _authenticationCancellation?.Cancel();
        base.OnClosed(e);
    }

    private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        Close();
    }

    private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = ViewModel.IsValid;
    }

    private async void Save_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        try
        {
            // ChoseSave stays false if applying throws, so callers see the dialog as not saved.
            ViewModel.ApplySettings();
            ChoseSave = true;
            Close();
        }
        catch
        {
            await MessageBox.ShowAsync(this, Eltador.Localization.Collaboration.Settings_Title, Eltador.Localization.Collaboration.Settings_SaveError_Body, footer => footer.WithOkButton());
        }

        e.Handled = true;
    }

    /// <summary>
    /// Used to step forward to the next step in this login panel and display a login error if there is one
    /// </summary>
    public Func<Task<bool>> NextPageLogin => ExecuteLoginAsync;

    private async Task<bool> ExecuteLoginAsync()
    {
        // Already signed in: let the wizard advance without contacting the service.
        if (ViewModel.IsAuthenticated)
        {
            return true;
        }

        // Starting a new login cancels any attempt still running, so at most one authentication is
        // live and cancellable from OnClosed.
        _authenticationCancellation?.Cancel();
        var cancellation = _authenticationCancellation = new CancellationTokenSource();

        var nextStep = false;

        try
        {
            if (await ViewModel.AuthenticateAsync(cancellation.Token))
            {
                nextStep = true;
            }
        }
        catch (OperationCanceledException)
        {
            // no need to show any error UX when the user decides to interrupt the log-in
        }
        catch
        {
            // Skip the error box if the dialog was closed while authenticating; showing it against
            // a hidden owner would be pointless.
            if (IsVisible)
            {
                await MessageBox.ShowAsync(this, Eltador.Localization.Collaboration.Settings_Title, Eltador.Localization.Collaboration.Settings_Authentication_Error, footer => footer.WithOkButton(), MessageBox.ErrorIcon);
            }
        }
        finally
        {
            // Clear the field only if it still holds this attempt's source; a newer login started
            // meanwhile has replaced it and must stay cancellable.
            Interlocked.CompareExchange(ref _authenticationCancellation, null, cancellation);
            cancellation.Dispose();
        }

        return nextStep;
    }

    private void Logout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Signing out is offered only from the project selection page, the one reached after a
        // successful login.
        e.CanExecute = BimTrackProjectSelect.Equals(ConfigurationPage.SelectedItem);
    }

    private void Logout_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel.RetractAuthentication();
        // Returning to the login tab after signing out; authentication is now false, so the
        // selection handler will not skip ahead.
        ConfigurationPage.SelectedItem = LoginTab;
    }

    private void ConfigurationPage_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // if we change to a tab (progressing) when we're already logged in we can as well step further
        if (ConfigurationPage is not null && ConfigurationPage.SelectedItem == LoginTab && ViewModel.IsAuthenticated)
        {
            // Arriving on the login tab while already signed in skips straight past it, so users
            // never re-enter credentials.
            NavigationCommands.NextPage.Execute(parameter: null, target: ConfigurationPage);
        }

        // Tab changes affect whether Logout can execute, so commands are asked to re-evaluate.
        RoutedCommand.InvalidateRequerySuggested(this);
    }

    /// <summary>
    /// When the dialog is opened and BIMTrack is the selected source we want to progress straight to the next page that allows us direct access to the Project selection page
    /// if already authenticated
    /// </summary>
    private void ConfigurationPage_Loaded(object sender, RoutedEventArgs e)
    {
        if (ConfigurationPage is not null && ViewModel.IssuesSource == CollaborationIssuesSource.BimTrack)
        {
            if (ViewModel.IsAuthenticated)
            {
                ConfigurationPage.SelectedItem = BimTrackProjectSelect;
            }
            else
            {
                ConfigurationPage.SelectedItem = LoginTab;
            }
        }
    }

    private void IssuesSourceSelector_ContainerPrepared(object sender, ContainerPreparedEventArgs e)
    {
        ClickTracking.AddGenerateIdHandler(e.Container, IssuesSourceComboboxItem_OnGenerateId);
    }

    private void IssuesSourceComboboxItem_OnGenerateId(object sender, GenerateIdEventArgs e)
    {
        // The item's Tag becomes the click-tracking id; every item needs a non-null Tag or this
        // throws.
        e.Id = ((ComboBoxItem)sender).Tag.ToString();
    }
}
