/*
 * Builds the account settings window from its injected view model and services and defers the
 * upload management tab's content to a factory.
 */
using System;
using System.Threading;
using Eltador.ViewModels.Settings;
using Eltador.ViewModels.UploadsMigration;

namespace Eltador.Views.Settings.Account;

public partial class AccountSettingsWindow
{
    /// <summary>The upload management tab's content, made in the window's scope when the tab is first shown.</summary>
    private readonly Lazy<UploadManagement> _uploadManagement;

    public AccountSettingsWindow(AccountSettingsViewModel viewModel, EltadorSettings.ISettingsDataProvider settingsDataProvider, ILogger logger, IUploadsMigrationDataProvider uploadsMigrationDataProvider,
        Func<UploadManagement> uploadManagementFactory)
    {
        // Lazy runs the factory at most once, on the first Value access, so a tab never shown
        // creates no UploadManagement.
        _uploadManagement                   = new Lazy<UploadManagement>(uploadManagementFactory);
        _windowCloseCancellationTokenSource = new CancellationTokenSource();
        _settingsDataProvider               = settingsDataProvider;
        _logger                             = logger;
        _uploadsMigrationDataProvider       = uploadsMigrationDataProvider;
        // DataContext and ViewModel are set before InitializeComponent, so bindings from the
        // markup find the view model as soon as they are created.
        DataContext = ViewModel             = viewModel;
        InitializeComponent();
        this.InstallHyperlinkButtonUriNavigation();
        Loaded += (sender, e) => OnAccountSettingsWindowLoaded(sender!, e);
    }
}
