/*
 * Shows the modal dialogs around migrating uploads: an offer to migrate all panorama, gallery and
 * standalone uploads, a login reminder before uploading, and a list of items whose migration
 * failed. Answers and the "do not show again" choice are written into the general settings and
 * saved at once. The one settings provider is therefore both read and written across several
 * methods.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.Panorama;
using Eltador.ViewModels.Uploads;
using Chaos.Accounts.Services;
using Avalonia.Interactivity;
using UploadManagement = Eltador.Localization.UploadManagement;
using Eltador.EltadorSettings;
using Eltador.Panorama.Dto;
using Eltador.WebStandalone.Dto;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.Views.UploadsMigration;

public sealed class UploadMigrationDialogs(
    ISettingsDataProvider settingsDataProvider,
    IChaosAccountManager chaosAccountManager,
    ShellExecutor shellExecutor)
    : IUploadMigrationDialogs
{
    private ISettingsDataProvider _settingsDataProvider = settingsDataProvider;
    private IChaosAccountManager _chaosAccountManager = chaosAccountManager;
    private ShellExecutor _shellExecutor = shellExecutor;

    public async Task<bool> ShowPromptToMigrateUploadsDialogAsync(EltadorWindow owner, int panoramaCount, int galleryCount, int standaloneCount)
    {
        var contents = new UploadsMigrationPrompt(panoramaCount, galleryCount, standaloneCount);
        contents.InstallHyperlinkButtonUriNavigation(null, _shellExecutor);

        var result = await MessageBox.ShowAsync(owner, UploadManagement.Migration_PromptWindow_Title, contents, builder =>
        {
            // The OK label shows the total item count, so 2 panoramas, 3 galleries and 1
            // standalone give 6.
            builder.WithOkButton(string.Format(UploadManagement.Migration_MigrateAll_Button, panoramaCount + galleryCount + standaloneCount))
                .WithCancelButton();
        });

        var migrate = result == DialogResult.Ok;

        // Both answers are stored, so cancelling saves false, and the settings are saved straight
        // away.
        _settingsDataProvider.CurrentSettingsData.SetValue<Setting.PromptToMigrateUploads, bool>(migrate);
        _settingsDataProvider.SaveGeneralSettings();

        return migrate;
    }

    public async Task<bool> ShowPromptToLoginDialogAsync(EltadorWindow owner, CancellationToken cancellationToken = default)
    {
        // The prompt is skipped, and true is returned as if "upload anyway" had been chosen, when
        // the user turned it off or the account manager reports Unavailable.
        var shouldShowPrompt = _settingsDataProvider.CurrentSettingsData.GetValue<Setting.ShowLoginRequiredForUpload, bool>();
        var isAccountManagerInitialized = _chaosAccountManager.State != AccountState.Unavailable;
        if (!shouldShowPrompt || !isAccountManagerInitialized)
        {
            return true;
        }

        // The controls are built and shown through the UI dispatcher, so this method can be
        // awaited from a non-UI thread. InvokeAsync unwraps the dialog task, so result is the
        // DialogResult itself.
        var result = await Dispatcher.UIThread.InvokeAsync(() =>
        {
            var header = new StackPanel()
            {
                Width = 365,
                Children =
                {
                    new TextBlock()
                    {
                        Text = UploadManagement.UploadLoginPrompt_Body,
                        TextWrapping = TextWrapping.Wrap
                    }
                }
            };
            return MessageBox.ShowAsync(owner, UploadManagement.UploadLoginPrompt_Title, header, builder =>
                {
                    // Two-column footer: the checkbox takes the star column on the left, and the
                    // styled button panel sits in the auto-sized column on the right.
                    var grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                    grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

                    var doNotShowAgain = new CheckBox()
                    {
                        Content = UploadManagement.UploadLoginPrompt_DoNotShowAgain
                    };
                    // The choice is saved as soon as the box is toggled, whether the dialog then
                    // ends with OK or Cancel.
                    doNotShowAgain.IsCheckedChanged += DoNotShowAgain_IsCheckedChanged;
                    grid.Children.Add(doNotShowAgain);
                    Grid.SetColumn(doNotShowAgain, 0);

                    var panel = MessageBox.GetStyledButtonPanel();
                    builder.WithPanel(panel, grid)
                        .WithOkButton(UploadManagement.UploadLoginPrompt_UploadAnyway)
                        .WithCancelButton();
                    grid.Children.Add(panel);
                    Grid.SetColumn(panel, 1);
                }
            );
        });

        return result == DialogResult.Ok;
    }

    /// <summary>
    /// The stored flag is the inverse of the checkbox. Checking it stores false, so later calls to
    /// ShowPromptToLoginDialogAsync return true without showing the dialog. A null check state
    /// counts as unchecked.
    /// </summary>
    private void DoNotShowAgain_IsCheckedChanged(object? sender, RoutedEventArgs args)
    {
        if (sender is CheckBox toggle)
        {
            _settingsDataProvider.CurrentSettingsData.SetValue<Setting.ShowLoginRequiredForUpload, bool>(!(toggle.IsChecked ?? false));
            _settingsDataProvider.SaveGeneralSettings();
        }
    }

    public async Task<bool> ShowUploadMigrationFailedMessageAsync(EltadorWindow owner,
        IEnumerable<PanoramaData> failedPanoramas, IEnumerable<PanoramaTour> failedGalleries, IEnumerable<UserIdentifiedPackageDetails> failedStandalones)
    {
        // Items are listed as panoramas, then standalones, then galleries. A gallery's date is the
        // latest CreatedAt among its panoramas. The query is deferred, so the source sequences are
        // read only when the prompt enumerates it.
        var failedItems = failedPanoramas
            .Select(p => FailedUploadMigrationViewModel.Panorama(p.ProjectName, p.TimeOfCreation, p.IsStereo))
            .Concat(failedStandalones
                .Select(s => FailedUploadMigrationViewModel.Standalone(s.ProjectName, s.CreateTime)))
            .Concat(failedGalleries
                .Select(g => FailedUploadMigrationViewModel.Gallery(g.Name, g.TourPanoramas.Max(p => p.PanoramaMetaData.CreatedAt))));

        const DialogResult yes = DialogResult.Ok;

        var result = await MessageBox.ShowAsync(
            owner,
            UploadManagement.Migration_MigrationFailed_Title,
            new UploadMigrationFailedPrompt(failedItems),
            builder =>
            {
                // The dialog is given only a close button, and the method returns true only for a
                // DialogResult of Ok.
                builder.WithCloseButton();
            });

        return result == yes;
    }
}
