using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform;
using Eltador.AvaloniaTheme;
using Eltador.MacInterop;
using Eltador.Settings;
using Eltador.ViewModels.UploadsMigration;
using Eltador.ViewModels.Settings;

#if MAC
using Eltador.WebStandalone.Adapter;
#endif

namespace Eltador.Views.Settings.Account;

public partial class AccountSettingsWindow : EltadorWindow
{
    /// <summary>
    /// Cancellation token source that gets cancelled, when the window is closed.
    /// Must not be cancellable by the user, but used to cancel any in progress authentication
    /// process.
    /// </summary>
    /// <remarks>
    /// We need a token source and consume its token here, because the user can cancel
    /// ongoing authentication processes.
    /// </remarks>
    private readonly CancellationTokenSource                 _windowCloseCancellationTokenSource;
    private readonly EltadorSettings.ISettingsDataProvider   _settingsDataProvider;
    private readonly ILogger                                 _logger;
    private readonly IUploadsMigrationDataProvider           _uploadsMigrationDataProvider;
    private          CancellationTokenSource?                _loginSource;
    private          Task?                                   _logoutTask;
    private          Task<MigrationReadyUploadData>?         _migrationDataTask;
    private          bool?                                   _itemsToMigrate;
    public           AccountSettingsViewModel                ViewModel { get; }
    public static    RoutedCommand                           LoginCommand { get; } = new("Login");
    public static    RoutedCommand                           NewAccountCommand { get; } = new("NewAccount");

    private void OnAccountSettingsWindowLoaded(object sender, RoutedEventArgs e)
    {
        /*
         * Wait for the viewmodel to finish becoming initialised, otherwise we might get
         * an inaccurate state (if the license server check takes a while).
         */
        ViewModel.EnsureInitializedAsync().ContinueWith(_ => UpdateLoginState(), TaskScheduler.FromCurrentSynchronizationContext());

        /*
         * `LoggedInUser` and `IsUserLoggedIn` change when we log out with our current logout code.
         * Our current Logout process consists of the following:
         * 1. `LogoutAsync`: The current UserInfo object is nulled and the `IsUserLoggedIn` flag is set accordingly
         * 2. `TryAutoLoginAsync`: If an existing cached token could be found, `AutoLogin` in the `AccountService` is invoked
         * 3. `AutoLogin`: A new UserInfo object is created and the `IsUserLoggedIn` flag is set accordingly
         */
        PropertyChangedWeakEventManager.AddHandler(ViewModel, OnViewModelPropertyChanged, this);
    }
    
    public void NavigateToUploadManagement() => UploadManagementTab.IsSelected = true;
    public void NavigateToAccount() => AccountTab.IsSelected = true;

    private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(ViewModel.IsUserLoggedIn) or nameof(ViewModel.IsAuthenticating))
        {
            UpdateLoginState();
        }
    }

    private void Login_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = ViewModel.IsLoginServiceAvailable && !ViewModel.IsUserLoggedIn;
        e.Handled = true;
    }

    private void Login_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        NavigateToAccount();
        LoginAsync();
    }

    private void NewAccount_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        if (ViewModel.IsLoginServiceAvailable)
        {
            LoginAsync();
            return;
        }

        HyperlinkButton.RequestNavigateCommand.Execute(ExternalLinks.MyChaosAccount, this);
    }

    private async Task LoginAsync()
    {
        var cts = _loginSource = CancellationTokenSource.CreateLinkedTokenSource(_windowCloseCancellationTokenSource.Token);

        try
        {
            await ViewModel.LoginAsync(cts.Token);
            UpdateLoginState();
        }
        catch (OperationCanceledException)
        {
            // ignore
        }
        catch
        {
            LoginFormTabs.SelectedItem = AuthenticationErrorForm;
        }
        finally
        {
            Interlocked.CompareExchange(ref _loginSource, null, cts);
            cts.Dispose();
        }
    }

    private void ManageLicense_Click(object sender, RoutedEventArgs e)
    {
        Cursor = new Cursor(StandardCursorType.Wait);

        try
        {
            HyperlinkButton.RequestNavigateCommand.Execute(ViewModel.LicenseServerUri, this);
        }
        finally
        {
            Cursor = Cursor.Default;
        }
    }

    private void UpdateLoginState()
    {
        LoginFormTabs.SelectedItem = !ViewModel.EnsureInitializedAsync().IsCompleted ? InitialisingForm
                                    : ViewModel.IsAuthenticating                     ? InProgressForm
                                    : ViewModel.IsUserLoggedIn                       ? ManageAccountForm
                                    : LoginForm;

        _ = CheckForUploadsToMigrateAsync();
    }

    private async void Logout_Click(object sender, RoutedEventArgs e)
    {
        var tcs     = new TaskCompletionSource();
        _logoutTask = tcs.Task;

        if (await MessageBox.ShowAsync(this, Localization.Authentication.Logout_Button, Localization.Authentication.Logout_Confirm_Body, b => b
                                              .WithOkButton(Localization.Authentication.Logout_Button)
                                              .WithCancelButton(), MessageBox.QuestionIcon) == DialogResult.Ok)
        {
            Cursor = new Cursor(StandardCursorType.Wait);

            try
            {
                try
                {
                    await ViewModel.LogoutAsync();
                }
                catch (Exception err)
                {
                    await MessageBox.ShowAsync(this, Localization.Authentication.Logout_Button, err.Message, b => b.WithOkButton(), MessageBox.ErrorIcon);
                }
            }
            finally
            {
                Cursor = Cursor.Default;
                UpdateLoginState();
            }
        }

        tcs.SetResult();
        _logoutTask = null;
    }

    protected override void OnClosed(EventArgs e)
    {
        _windowCloseCancellationTokenSource.Cancel();
        _windowCloseCancellationTokenSource.Dispose();

        _settingsDataProvider.SaveGeneralSettings();
        base.OnClosed(e);
    }

    private void CancelAuthenticationButton_Click(object sender, RoutedEventArgs e) => _loginSource?.Cancel();

    private void UploadManagementHost_Loaded(object? sender, RoutedEventArgs e)
    {
        if (sender is not ContentPresenter host || !host.IsVisible)
        {
            return;
        }

        _uploadManagement.Value.SetParentWindow(this);
        host.Content ??= _uploadManagement.Value;
        if (_itemsToMigrate == true)
        {
            _itemsToMigrate = false;
            UploadManagement.MigrateAllUploadsCommand.Execute(null, _uploadManagement.Value);
        }
    }

    private async Task CheckForUploadsToMigrateAsync()
    {
        try
        {
            if (!ViewModel.IsUserLoggedIn)
            {
                _migrationDataTask = null;
                return;
            }

            if (_migrationDataTask is { IsCompleted: true, IsCompletedSuccessfully: false })
            {
                _migrationDataTask = null;
            }

            _migrationDataTask ??= _uploadsMigrationDataProvider.GetAllMigrationDataAsync();
            var migrationData = await _migrationDataTask;

            // if the view has already been updated, do not do anything for the update
            if (_itemsToMigrate.HasValue || !AccountTab.IsSelected)
            {
                return;
            }
            _itemsToMigrate = false;

            // exit early if there is no migration data to display
            if (migrationData?.HasData != true)
            {
                return;
            }

            // ensure any logout has completed before processing the migration prompt switching views opens the migration view
            if (_logoutTask is not null)
            {
                await _logoutTask;
            }

            // If the user has logged out before answering the migration prompt, we should not migrate anything and also not show the Tab.
            if (ViewModel.IsUserLoggedIn && await ShowUploadMigrationPromptAsync())
            {
                _itemsToMigrate = true;
                NavigateToUploadManagement();
            }
        }
        catch (Exception e)
        {
            _logger.LogException(e);
        }
    }

    private async Task<bool> ShowUploadMigrationPromptAsync()
    {
        if (!IsVisible)
        {
            Show();
        }

        return await MessageBox.ShowAsync( this,
                                           string.Format(Localization.UploadManagement.Migration_CloudUpgrade_Title, Localization.UploadManagement.ChaosCloud_Name),
                                           string.Format(Localization.UploadManagement.Migration_CloudUpgrade_Body, Localization.UploadManagement.ChaosCloud_Name),
                                           b => b.WithOkButton(Localization.UploadManagement.Migration_ShowPendingMigration_Button_Text)
                                                 .WithCancelButton()) == DialogResult.Ok;
    }
}
