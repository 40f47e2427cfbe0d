/*
 * Handles the collaboration panel's commands: importing issues from a BCF source,
 * re-authenticating before a refresh, creating a new issue, opening the settings dialog, choosing
 * a .bcfzip save path and prompting about unsaved edits. The _importExportIsPending flag is set
 * for the whole import, and while it is true a cancellable unsaved-changes prompt answers Cancel,
 * so a new issue cannot be created during an import. The pending create task and the settings
 * window are held in fields only while they are awaited.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Common;
using Eltador.Core;
using Eltador.Localization;
using Eltador.RendererApi;
using Eltador.Settings;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.OutputHelpers.Extension;
using Eltador.Common.Modern;
using Eltador.ExtensionMethods;
using Eltador.ViewModels;

namespace Eltador.Views.Collaboration
{
    using Collaboration = Eltador.Localization.Collaboration;

    public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
    {
        private async Task OnExportIssuesAsync(object? sender, RoutedEventArgs e)
        {
            _importExportIsPending = true;
            try
            {
                Cursor = new Cursor(StandardCursorType.AppStarting);
                e.Handled = true;

                // Confirmation is asked only when issues already exist; declining returns early,
                // but the finally block still restores the cursor, resets renderer annotations and
                // clears the flag.
                if ((await _viewModel.Issues).Any() &&
                    !await ShowImportConfirmationDialogAsync())
                {
                    return;
                }

                // The current issue and its annotations are detached before the import replaces
                // the issue list.
                _viewModel.ActiveIssue = null;
                RemoveAnnotationsAndUnsubscribeIssues(_viewModel);
                if (await _viewModel.ImportIssuesFromBcfAsync(ImportIssuesFromBcfAsync, ShowImportErrorAsync))
                {
                    await ShowMessageAsync(Collaboration.Issue_ImportSuccess_Body);
                }
            }
            catch (IOException ex)
            {
                // Only an IOException adds its message, on a new line; any other exception shows
                // just the generic import error.
                await ShowErrorAsync(Collaboration.Issue_ImportError_Body + "\n" + ex.Message);
            }
            catch (Exception)
            {
                await ShowErrorAsync(Collaboration.Issue_ImportError_Body);
            }
            finally
            {
                Cursor = new Cursor(StandardCursorType.Arrow);
                ResetAnnotationsInRenderer();
                _importExportIsPending = false;
            }
        }

        private async Task OnRefreshExecutedAsync()
        {
            try
            {
                // A missing authenticator is thrown into the catch below, so it shows the same
                // error as a failed authentication.
                if (_viewModel.Authenticator == null)
                    throw new InvalidOperationException("No authenticator found.");

                // A false result from authentication skips the refresh and shows no message.
                if (await _viewModel.Authenticator.AuthenticateAsync())
                    Refresh_OnExecuted(this, null);
            }
            catch
            {
                await ShowErrorAsync(Collaboration.Settings_Authentication_Error);
            }
        }

        private async Task OnCreateNewIssue(object? sender, CommandRoutedEventArgs e)
        {
            e.Handled = true;

            if (_viewModel.LoadError != null)
                return;

            // Only a Cancel answer stops creation; Save or No lets the new issue replace the
            // current one.
            if (!_viewModel.CanReceiveNewIssue &&
                await PromptForUnsavedChangesAsync(cancellable: true) == DialogResult.Cancel)
                return;
            CollaborationObserver.OnIssueCreated();

            try
            {
                // The task is kept in a field while awaited and cleared in finally, whether
                // creation succeeds or throws.
                _pendingCreateNewIssueTask = (_viewModel.CreateNewIssueAsync(e.Parameter as ICollaborationIssue));
                var viewModel = _viewModel;
                viewModel.ActiveIssue = await _pendingCreateNewIssueTask;
            }
            catch (Exception ex)
            {
                await HandleProviderOperationErrorAsync(ex, Collaboration.CreateIssue_Button);
                // Returning here skips the screenshot step after a failed creation.
                return;
            }
            finally
            {
                _pendingCreateNewIssueTask = null;
            }
            var issue = EditingIssue?.Issue;
            // An empty image Guid marks a default viewport without a picture, so one is captured;
            // a null issue or viewport compares unequal and skips this.
            if(issue?.DefaultViewport?.Image == Guid.Empty)
            {
                await UpdateScreenshotAsync(issue.DefaultViewport);
            }
        }

        private async Task OpenCollaborationSettings(CollaborationSettingsViewModel viewModel)
        {
            try
            {
                // The field holds the window only while the modal dialog is open; finally clears
                // it even if showing fails.
                _collaborationSettingsWindow = new CollaborationSettingsWindow(viewModel) { WindowStartupLocation = WindowStartupLocation.CenterScreen };

                await _collaborationSettingsWindow.ShowDialog(EltadorWindow.GetWindow(this));

            }
            finally
            {
                _collaborationSettingsWindow = null;
            }
        }

        private async Task<string?> ShowSelectSaveFolderDialog()
        {
            // The active document's name feeds both the suggested file name and the start-location
            // lookup.
            var fileName = _rendererActiveDocumentObserver.Source.Name;
            var topLevel = TopLevel.GetTopLevel(this);
            var storageProvider = topLevel.StorageProvider;
            var saveFilePickerOptions = new FilePickerSaveOptions
            {
                Title = Collaboration.Issue_ExportButton,
                FileTypeChoices = (Collaboration.Issue_BcfZipName + "|*.bcfzip").GetFilePickerTypesList(),
                SuggestedFileName = fileName + ".bcfzip",
                SuggestedStartLocation =
                    await storageProvider.TryGetFolderFromPathAsync(fileName + ".bcfzip")
            };

            var result = await storageProvider.SaveFilePickerAsync(saveFilePickerOptions);

            // Null is returned when the picker is dismissed or the chosen file has no local path.
            return result?.TryGetLocalPath();
        }
        private async Task<DialogResult> PromptForUnsavedChangesAsync(bool cancellable)
        {
            // The scope is disposed when the method returns, on every path including early
            // returns.
            using var promptKeepAlive = _shutdownManager.BeginKeepAliveScope(
                $"{nameof(CollaborationPanel)}.{nameof(PromptForUnsavedChangesAsync)}");

            // A cancellable prompt during an import answers Cancel without showing any dialog.
            if (cancellable && _importExportIsPending)
                return DialogResult.Cancel;
            _positionSelectCancel?.Cancel();

            if (SavePromptRequired)
            {
                // When issue storage can't be reached, the user is told and No is returned, so the
                // caller continues without saving.
                if (!_viewModel.CanAccessIssuesStorage)
                {
                    await ShowUnableToSaveMessageBoxAsync();
                    return DialogResult.No;
                }

                // If the Save command can't run, Cancel is returned without asking the user.
                if (!ApplicationCommands.Save.CanExecute(null, this))
                    return DialogResult.Cancel;

                switch (await ShowSaveConfirmationDialogAsync())
                {
                    case DialogResult.Save:
                        var saved = await SaveAsync();
                        // A failed save becomes Cancel, so the caller stops instead of discarding
                        // edits.
                        return saved ? DialogResult.Save : DialogResult.Cancel;
                    case DialogResult.No:
                        // Choosing No discards the edits by clearing the editing issue, then falls
                        // through to return No.
                        this.EditingIssue = null;
                        break;
                    case DialogResult.Cancel:
                        return DialogResult.Cancel;
                }
            }
            // Also reached when no save prompt is needed at all.
            return DialogResult.No;
        }
    }
}
