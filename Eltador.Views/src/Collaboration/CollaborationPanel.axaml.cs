/*
 * Command and click handlers for a collaboration-issues panel that gate and drive issue editing,
 * saving, archiving, screenshots, sorting, filtering, settings, login and BCF import/export,
 * delegating the work to `_viewModel` and its issue providers. Each CanExecute handler enables its
 * command from editing state, renderer state and provider availability. Executed handlers call the
 * view model, then requery commands or restart external sync. Any action that would leave an
 * edited issue goes through `PromptForUnsavedChangesAsync`, which may call `SaveAsync`.
 * `_saveIsPending` and `_importExportIsPending` block overlapping operations. Sort buttons keep
 * the sort direction in `Content` and the property name in `Tag`, and `_currentSorting` carries
 * the choice into later loads.
 */
using Autofac;
using Autofac.Core;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Documents;
using Eltador.Core;
using Eltador.ExtensionMethods;
using Eltador.Localization;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Renderer;
using Eltador.Views;
using Eltador.Views.Collaboration;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CollaborationStrings = Eltador.Localization.Collaboration;
using MiscellaneousResources = Eltador.Localization.Miscellaneous;
using Point = Avalonia.Point;
using Window = Avalonia.Controls.Window;

namespace Eltador.Views.Collaboration
{
    public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
    {
        /// <summary>
        /// Enabled only when the edited issue is archivable and the provider reports it restorable.
        /// The `== true` turns a missing provider (null) into false, and Handled stops further
        /// routing.
        /// </summary>
        private void Restore_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditingIssue?.Issue is IArchivableCollaborationIssue archivedIssue && _viewModel.IssuesProvider?.CanRestoreIssue(archivedIssue) == true;
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the archived state of the issue being edited. The guard returns without a
        /// message when the panel has no hosting window, the issue is not archivable, or there is
        /// no provider.
        /// </summary>
        private async void ArchiveToggle(object sender, ExecutedRoutedEventArgs e)
        {
            if (TopLevel.GetTopLevel(this) is not Window window ||
                EditingIssue?.Issue is not IArchivableCollaborationIssue archivableIssue ||
                _viewModel.IssuesProvider is not { } issuesProvider)
            {
                return;
            }

            // NOTE: ActiveIssue is assigned to null before the save/revert code in PromptForUnsavedChangesAsync can run.
            var issueBeingEdited = (CollaborationIssue)EditingIssue;
            // Cancel in the prompt aborts the archive toggle;
            // unsaved edits are either saved or discarded first only when the user picks one.
            if (await PromptForUnsavedChangesAsync(true) == DialogResult.Cancel)
            {
                return;
            }

            // The direction comes from the current flag: an archived issue is restored, any other
            // issue is archived.
            try
            {
                if (archivableIssue.IsArchived)
                {
                    issuesProvider.RestoreIssue(archivableIssue);
                }
                else
                {
                    issuesProvider.ArchiveIssue(archivableIssue);
                }

                // Make sure ActiveIssue is still the same and no other issue was opened.
                if (archivableIssue == _viewModel.ActiveIssue)
                {
                    // The prompt above was awaited, so another issue may have been opened
                    // meanwhile. Only the issue that was toggled is closed.
                    _viewModel.ActiveIssue = null;
                }
            }
            catch (Exception ex)
            {
                // The title comes from the reference captured before the prompt, because
                // `EditingIssue` may already be cleared by the time an exception lands here.
                await ShowErrorAsync(Commands.ArchivableIssues_ArchiveToggleError_Body, string.Format(Commands.ArchivableIssues_ArchiveToggle_Title, issueBeingEdited.Model.Title));
            }
        }

        private void Back_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Back is available whenever any issue is open, whether or not it has edits.
            e.CanExecute = _viewModel.ActiveIssue != null;
        }

        private async void Back_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Saving and discarding both close the issue. Only Cancel, including a failed save,
            // keeps it open.
            if (await PromptForUnsavedChangesAsync(true) != DialogResult.Cancel)
            {
                _viewModel.ActiveIssue = null;
            }
            e.Handled = true;
        }

        private void Refresh_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Refresh requires that no issue is being edited, that an external source exists, and
            // that the first load has finished.
            e.CanExecute = EditingIssue == null && _viewModel.HasExternalIssueSource && _viewModel.AreIssuesLoaded;
            e.Handled = true;
        }

        private void Refresh_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The busy cursor is set and reset around the call that begins the load. The
                // finally puts the arrow back even if starting the load or the sync throws.
                Cursor = new Cursor(StandardCursorType.AppStarting);
                _viewModel.BeginLoadIssues(GetIssuesSortDescription());
                RestartExternalSync();
            }
            finally
            {
                Cursor = new Cursor(StandardCursorType.Arrow);
            }
        }


        private void Zoom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // `Guid.Empty` is treated as a viewport without an image. The window check matters
            // because `Zoom_Executed` casts the top level to `Window` to own the dialog.
            e.CanExecute = e.Parameter is IViewport viewport
                && viewport.Image != Guid.Empty
                && TopLevel.GetTopLevel(this) is Window && _viewModel.CollaborationImageProvider != null;
        }

        private async void Zoom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The token source goes to the modal operation with the progress bar, and its token
            // goes to `GetImageAsync`. A cancellation surfaces as `OperationCanceledException` and
            // ends the handler silently.
            var cts = new CancellationTokenSource();

            var progressBar = new ProgressBar
            {
                IsIndeterminate = true
            };

            ModalOperation = new ModalOperation(MiscellaneousResources.Generic_Loading_Name, progressBar, cts);

            var viewport = (IViewport)e.Parameter!;
            Image viewportImage;

            try
            {
                // `ConfigureAwait(true)` keeps the continuation on the UI thread, where the
                // `Image` control and the dialog below are created.
                var skBitmap = await _viewModel.CollaborationImageProvider.GetImageAsync(viewport.Image, cts.Token).ConfigureAwait(true);
                // A null bitmap is reported as an information message rather than as an error.
                if (skBitmap is null)
                {
                    await ShowMessageAsync(CollaborationStrings.Issue_ScreenshotProcessingInfo_Body, null, MessageBox.InformationIcon);
                    return;
                }

                viewportImage = new Image
                {
                    Source = (IImage)ImageConverter.Convert(skBitmap, null)!
                };
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception ex)
            {
                await ShowMessageAsync(CollaborationStrings.ExternalSource_LoadingError, ex.Message);
                return;
            }
            finally
            {
                // Runs on every path, including the early returns, so the modal overlay is gone
                // and the token source disposed before any dialog opens.
                ModalOperation = null;
                cts.Dispose();
            }

            // The dialog sizes to the image but is capped at 95% of the owner window, e.g. an
            // owner of 1600×900 allows at most 1520×855.
            var owner = (Window)TopLevel.GetTopLevel(this)!;
            var dialog = new DialogWindow
            {
                Content = viewportImage,
                Title = viewport.Owner.Title,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                EltadorTheme = EltadorTheme.Prohibited,
                MaxWidth = owner.Width * 0.95,
                MaxHeight = owner.Height * 0.95,
                Padding = new Thickness(0),
                ShowTitleBarSpacer = false
            };

            await dialog.ShowDialog(owner);
        }

        /// <summary>
        /// Returns Cancel when the caller must abort, Save after a successful save, and No when
        /// nothing needed saving or the changes were discarded. The `using` keep-alive scope spans
        /// every await and ends on each return.
        /// </summary>
        public async Task<DialogResult> PromptForUnsavedChangesAsync(bool cancellable)
        {
            using var keepAlive = _shutdownManager.BeginKeepAliveScope("CollaborationPanel.PromptForUnsavedChangesAsync");

            // When allowed to cancel, prevent showing prompts from additional (import/export) actions.
            if (cancellable && _importExportIsPending)
            {
                // Only cancellable callers are refused while an import or export is pending.
                // Non-cancellable callers continue into the normal prompt.
                return DialogResult.Cancel;
            }

            // Disable highlight effect when confirmation prompt is visible.
            _positionSelectCancel?.Cancel();

            if (SavePromptRequired)
            {
                // When storage cannot be reached, the user is told, and No lets the caller proceed
                // with the changes dropped.
                if (_viewModel.CanAccessIssuesStorage == false)
                {
                    await ShowUnableToSaveMessageBoxAsync();

                    // Prompt that issue cannot be saved.
                    // After confirmation close form and discard changes.
                    return DialogResult.No;
                }

                // Ensure issue save command can be executed, since it relies on same conditions.
                if (!ApplicationCommands.Save.CanExecute(null, this))
                {
                    // `Save_CanExecute` also fails while a renderer operation or another save
                    // runs. The caller then gets Cancel, so the edits are not lost.
                    return DialogResult.Cancel;
                }

                // Prompt user with save confirmation.
                switch (await ShowSaveConfirmationDialogAsync())
                {
                    case DialogResult.Save:
                        // A failed save becomes Cancel, so the caller does not go on to close or
                        // replace the issue.
                        return await SaveAsync() ? DialogResult.Save : DialogResult.Cancel;

                    case DialogResult.No:
                        // NOTE: Discarding active issue is not enough because we still might store changes inside an internal model. They all must be thrown away.
                        EditingIssue = null;
                        break;

                    case DialogResult.Cancel:
                        return DialogResult.Cancel;
                }
            }

            // Reached when no prompt was needed or after the user chose to discard.
            return DialogResult.No;
        }

        private static ProgressBar BuildProgressBar()
        {
            // Indeterminate, because none of these operations report measurable progress.
            return new ProgressBar
            {
                IsIndeterminate = true
            };
        }

        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only with unsaved changes, no renderer operation and no save already in
            // flight.
            e.CanExecute = !RendererOperationInProgress && _saveIsPending is false && SavePromptRequired;
            e.Handled = true;
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The `bool` result of `SaveAsync` is not used here. Failures are already reported
            // inside it.
            EltadorApp.RunDispatcherUntilTaskCompletes(SaveAsync());
        }

        /// <summary>
        /// Returns false when there is nothing to save, a save is already running, or the provider
        /// write fails. Otherwise the order is: copy the edits to the model, finalize editing, pick
        /// the issue to write, write it, re-sort, flag the external provider, and clear
        /// `EditingIssue`.
        /// </summary>
        private async Task<bool> SaveAsync()
        {
            // Save only when has unsaved changes.
            if (!SavePromptRequired || _saveIsPending)
            {
                return false;
            }

            // Set before any await, so a second call during the write returns false at once and
            // `Save_CanExecute` disables the command.
            _saveIsPending = true;

            if (EditingIssue is not { } editingIssue)
            {
                return false;
            }

            // Save editing issue to original model.
            editingIssue.Save();

            _viewModel.FinalizeOrCancelIssueEditing();

            // Get an issue, which will be written to provider.
            // It can be a newly created issue or an existing one.
            ICollaborationIssue? issueToWrite = editingIssue.IsCreatingNew switch
            {
                // Creation of new issue (set a creator for a new issue).
                true => editingIssue.Issue,

                // Editing of the existing Issue.
                false => _viewModel.CollaborationIssues.FirstOrDefault(collaborationIssue => collaborationIssue.Issue == editingIssue.Issue)?.Issue,

                null => null
            };

            // Write Issue to provider, it will be sent to the url of the current LocalDocument.
            if (issueToWrite is not null && _viewModel.IssuesProvider is { } issuesProvider)
            {
                try
                {
                    await issuesProvider.SaveIssueAsync(issueToWrite, default);
                    // Saving gives a new issue its number, so the list is sorted again.
                    Issues?.Sort();
                    // The external provider is only flagged after a successful write, never when
                    // `SaveIssueAsync` throws.
                    if (_viewModel.ExternalIssueProvider != null)
                    {
                        _viewModel.ExternalIssueProvider.SourceAvailability = null;
                        _viewModel.ExternalIssueProvider.ForceSyncPullOfIssues = true;
                    }
                }
                catch (Exception ex)
                {
                    // On failure the pending flag is reset and `EditingIssue` is left set, so the
                    // user keeps the edits and can retry. `IsModelFromCache` is logged as null for
                    // issues that are not embedded.
                    _logger.Error(ex, "Failed to save issue {IssueId}. IsModelFromCache: {IsModelFromCache}", issueToWrite.Id, (issueToWrite as EmbeddedCollaborationIssue)?.IsModelFromCache);
                    await HandleProviderOperationErrorAsync(ex, CollaborationCommands.SaveIssue.Label);
                    _saveIsPending = false;
                    return false;
                }
            }

            // Finish editing
            EditingIssue = null;

            _saveIsPending = false;

            return true;
        }

        private async void UpdateCameraPositionCommand_OnExecutedAsync(object sender, ExecutedRoutedEventArgs e)
        {
            var viewport = (IViewport)e.Parameter!;

            // The camera is assigned before the screenshot is taken, so the capture happens after
            // the viewport holds the new camera.
            _collaborationIssueCameraAdapter.SetCameraToCurrentEltadorCamera(viewport);

            await UpdateScreenshotAsync(viewport);
        }

        private async Task UpdateScreenshotAsync(IViewport viewport)
        {
            try
            {
                // Every failure goes to `HandleScreenshotErrorAsync`, which ignores cancellation.
                // The finally requeries commands whether the capture succeeded or not.
                await _viewModel.CreateViewportScreenshotAsync(viewport);
            }
            catch (Exception ex)
            {
                await HandleScreenshotErrorAsync(ex);
            }
            finally
            {
                RoutedCommand.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// We can delete / Update the camera position of a snapshot if there is a viewport in the CommandParameter and we are currently not in a render operation.
        /// </summary>
        private void CanExecuteIf_HaveViewportAndNoRenderOperationInProgress(object sender, CanExecuteRoutedEventArgs e)
        {
            // The owner pattern rejects only archived archivable issues. Owners that are not
            // archivable pass. A provider must also exist.
            e.CanExecute = !RendererOperationInProgress && e.Parameter is IViewport { Owner: not IArchivableCollaborationIssue { IsArchived: true } } && _viewModel.IssuesProvider is not null;
            e.Handled = true;
        }

        private async void SetIssuePositionCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e.Parameter is not IViewport viewport)
                {
                    return;
                }

                // A parameter that is not a viewport returns quietly, but the finally still
                // requeries commands. The bare catch maps any failure to one generic message.
                _viewModel.SetIssuePosition(viewport);
            }
            catch
            {
                await ShowErrorAsync(Models.Strings.CollaborationIssue_SetPosition_Error, null);
            }
            finally
            {
                RoutedCommand.InvalidateRequerySuggested();
            }
        }

        private void CancelIssueCreateOrEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel is offered only while an issue is in the editor.
            e.CanExecute = EditingIssue is not null;
            e.Handled = true;
        }

        private void CancelIssueCreateOrEdit_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes the issue by clearing `ActiveIssue` directly, without going through
            // `PromptForUnsavedChangesAsync`.
            _viewModel.ActiveIssue = null;
            e.Handled = true;
        }

        private void SortButton_Cycle(object? sender, RoutedEventArgs e)
        {
            var button = (Button)sender!;
            // The button's `Content` holds its current direction. Ascending flips to Descending,
            // and anything else (null or Descending) becomes Ascending: a fresh button goes null →
            // Ascending → Descending → Ascending.
            var sortDirection = (ListSortDirection?)button.Content is ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;

            // Set the new sort direction.
            var sortProperty = (string)button.Tag!;
            // `Tag` names a `CollaborationIssue` property, looked up through `TypeDescriptor`. A
            // name with no matching property yields a null descriptor.
            var sortDescription = new ListSortDescription(TypeDescriptor.GetProperties(typeof(CollaborationIssue))[sortProperty], sortDirection);

            // The loaded list is re-sorted at once, and the same description is then passed to the
            // reload below.
            UpdateIssuesListSort(sortDescription);

            // Set all buttons to empty content.
            foreach (var sortPropertyButton in new[] { IdSortButton, TitleSortButton, StateSortButton })
            {
                // Every button is cleared first, so only the clicked button shows a direction
                // afterwards.
                sortPropertyButton.Content = null;
            }

            // Pass the content of the sorted button, so it will be saved for later uses.
            button.Content = sortDirection;

            _viewModel.BeginLoadIssues(sortDescription);
            RestartExternalSync();

            e.Handled = true;
        }
        /// <summary>
        /// Later loads, such as Refresh and Show All, reuse the last chosen sort through this
        /// accessor.
        /// </summary>
        private ListSortDescription GetIssuesSortDescription() => _currentSorting;
        private void ResetIssuesSortButtons()
        {
            // Applies the view model's default sort to both the list and the button captions.
            var sortDescription = CollaborationPanelViewModel.DefaultSortDescription;

            UpdateIssuesListSort(sortDescription);
            UpdateSortButtonStates(sortDescription);
        }

        private void UpdateIssuesListSort(ListSortDescription sortDescription)
        {
            // The description is stored first and then `Issues` is re-sorted.
            // `GetIssuesSortDescription` reads the same field.
            _currentSorting = sortDescription;
            Issues?.Sort();
        }

        private void UpdateSortButtonStates(ListSortDescription sortDescription)
        {
            // Set all buttons to empty content.
            foreach (var sortPropertyButton in new[] { IdSortButton, TitleSortButton, StateSortButton })
            {
                sortPropertyButton.Content = null;
            }

            // Pass the content of the sorted button, so it will be saved for later uses.
            if (sortDescription.PropertyDescriptor?.Name == (string)IdSortButton.Tag!)
            {
                IdSortButton.Content = sortDescription.SortDirection;
            }
            else if (sortDescription.PropertyDescriptor?.Name == (string)TitleSortButton.Tag!)
            {
                TitleSortButton.Content = sortDescription.SortDirection;
            }
            else if (sortDescription.PropertyDescriptor?.Name == (string)StateSortButton.Tag!)
            {
                StateSortButton.Content = sortDescription.SortDirection;
            }
        }

        private void ShowAllIssues_Checked(object sender, RoutedEventArgs e)
        {
            // Checking widens the scope to all issues and reloads from the provider with the
            // current sort.
            _filteredIssues?.Filter();
            _viewModel.IssuesScope = CollaborationIssuesScope.All;
            _viewModel.BeginLoadIssues(GetIssuesSortDescription());
            RestartExternalSync();
        }

        private void ShowAllIssues_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking only re-filters and narrows the scope. No reload or sync restart happens.
            _filteredIssues?.Filter();
            _viewModel.IssuesScope = CollaborationIssuesScope.Unarchived;
        }

        private async void ExportToBcf_OnClick(object sender, RoutedEventArgs e)
        {
            if (_viewModel.IssuesProvider is null)
            {
                return;
            }

            // Allow exporting issues, which are being edited, but not newly created issues.
            var issues =
                // when we are editing existing issue and have changes, we are editing a clone, so we need to export the cloned issue
                _viewModel.CollaborationIssues.Select(issue => issue.IsCreatingNew == true ? issue.Issue : issue.Model).OfType<IEmbeddedCollaborationIssue>().ToArray();

            // The completion message appears only when the user picked a target file.
            if (await ExportAllIssuesToBcfAsync(issues, _viewModel.IssuesProvider))
            {
                await ShowMessageAsync(CollaborationStrings.Issue_ExportComplete_Body);
            }
        }

        private async void ImportToBcf_OnClick(object sender, RoutedEventArgs e)
        {
            // The picker offers only `.bcfzip` files and a single selection.
            var extension = ".bcfzip";
            var options = new FilePickerOpenOptions
            {
                AllowMultiple = false,
                FileTypeFilter =
                [
                    new FilePickerFileType($"{CollaborationStrings.Issue_BcfZipName} (*{extension})"){
                        Patterns = [$"*{extension}"]
                    }
                ]
            };

            var result = await TopLevel.GetTopLevel(this)!.StorageProvider.OpenFilePickerAsync(options);
            var isPaged = false;
            // An empty result means the picker was dismissed, and nothing is imported.
            if (result.Any())
            {
                if (await ShowImportConfirmationDialogAsync() == false)
                {
                    return;
                }

                var importResults = await _viewModel.ImportViaBcf(result, _viewModel.IssuesProvider, _viewModel.ExternalIssueProvider);
                // If any file's result is not Success, only the error dialog is shown and the
                // completion message is skipped.
                if (importResults.Any(r => r.State != Eltador.ViewModels.Collaboration.Bcf.BcfImportStates.Success))
                {
                    await ShowImportErrorAsync();
                    return;
                }

                // For example, 120 potential issues with a page size of 50 marks the import as
                // paged, and the warning is shown before the completion message.
                if (_viewModel.ExternalIssueProvider != null && _viewModel.ExternalIssueProvider.PotentialTotalIssues > _viewModel.ExternalIssueProvider.PageSize)
                {
                    isPaged = true;
                }

                if (isPaged)
                {
                    await EltadorWindow.GetWindow(this).ShowMessageAsync(
                        CollaborationStrings.Issue_ImportError_Title,
                        $"Due to the pagination settings on server side, not all imported Issues may be updated. You may need to refresh the issues collection to load the remaining issues.\nAlternatively, change the settings directly on the server and refresh the issues here.");
                }

                await ShowMessageAsync(CollaborationStrings.Issue_ImportComplete_Body);
            }

        }

        private async Task ShowImportErrorAsync()
        {
            // Offers only an OK button, so the result is not inspected.
            var owner = EltadorWindow.GetWindow(this);

            string title = CollaborationStrings.Issue_ImportError_Title;
            string body = CollaborationStrings.Issue_ImportError_Body;

            Action<MessageBoxFooterBuilder> footerBuilder = b => b.WithOkButton();

            await MessageBox.ShowAsync(owner, title, body, footerBuilder);
        }

        private async void OpenSettings_Click(object sender, RoutedEventArgs e)
        {
            // A provider whose document is already closed stops here with a message before the
            // settings model is built.
            try
            {
                // Not possible if document is already closed.
                if (_viewModel.IssuesProvider is { Document: { IsClosed: true } document })
                {
                    await ShowDocumentClosedMessageBoxAsync(document.Name);
                    return;
                }

                // At the beginning, make sure the LocalDocument is still exists before resolving the settings model.
                var settingsModel = _settingsViewModelFactory();
                await OpenSettingsWindowAsync(settingsModel);

                // Settings dialog can make a bunch of UI changes. Refresh issues.
                IssuesSearch.Text = string.Empty;
                _viewModel.BeginLoadIssues(CollaborationPanelViewModel.DefaultSortDescription);

                RestartExternalSync();
                ResetIssuesSortButtons();
            }
            catch (TargetInvocationException ex) when (ex.InnerException is DocumentClosedException innerEx)
            {
                await ShowDocumentClosedMessageBoxAsync(innerEx.Document.Name);
            }
        }

        private async void Login_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing authenticator is thrown into the catch below, so it produces the same
                // authentication error as a failed login.
                if (_viewModel.Authenticator is null)
                {
                    throw new InvalidOperationException("No authenticator found.");
                }

                // It is possible that already logged in. OK as response.
                if (await _viewModel.Authenticator.AuthenticateAsync(default))
                {
                    // Timer will get reset if a new login was performed.
                    Refresh_OnExecuted(this, null!);
                }
            }
            catch
            {
                await ShowErrorAsync(CollaborationStrings.Settings_Authentication_Error);
            }
        }

        private async Task HandleScreenshotErrorAsync(Exception ex)
        {
            // Cancellation is silent. A capture that could not occupy the renderer gets a specific
            // message, and everything else gets a generic screenshot error.
            if (ex is OperationCanceledException)
            {
                return;
            }

            if (ex is CaptureStateCouldNotOccupyException)
            {
                await ShowErrorAsync(string.Format(Commands.Shared_Error_CaptureInProgress_Body, Commands.TakeScreenshot_Save_Title, ex.Message), null);
                return;
            }

            await ShowErrorAsync(CollaborationStrings.Issue_ScreenshotError_Body, null);
        }

        private async Task HandleProviderOperationErrorAsync(Exception ex, string operationName)
        {
            // Cancellation is silent. A closed document names the document, network and IO errors
            // append the exception message, and other errors show only the generic text.
            if (ex is OperationCanceledException)
            {
                return;
            }

            if (ex is DocumentClosedException documentClosedException)
            {
                await ShowErrorAsync(string.Format(CollaborationStrings.Issues_SaveError_DocumentClosed_Body, documentClosedException.Document.Name), operationName);
            }
            else if (ex is HttpRequestException || ex is IOException)
            {
                await ShowErrorAsync($"{string.Format(MiscellaneousResources.Generic_OperationError_Body, operationName)}\n\n{ex.Message}", operationName);
            }
            else
            {
                await ShowErrorAsync(string.Format(MiscellaneousResources.Generic_OperationError_Body, operationName), operationName);
            }
        }

        private void IssuesSearch_TextChanged(object? sender, TextChangedEventArgs e)
        {
            // Each change of the search text re-filters the loaded issues; nothing is reloaded.
            _filteredIssues?.Filter();
        }

        private void Overflow_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender!;
            var contextMenu = button.ContextMenu;
            // The menu is opened from code, so its placement target is set to the clicked button.
            contextMenu!.PlacementTarget = button; // Must set this, otherwise get error: Control without visual root in popup must set PlacementTarget property
            contextMenu.Open();
        }

        private Task ShowUnableToSaveMessageBoxAsync()
        {
            // Shown when storage cannot be reached during the unsaved-changes prompt.
            return ShowMessageAsync(CollaborationStrings.Issue_SaveError_ApplicationClosed_Body);
        }

        private async Task<DialogResult> ShowSaveConfirmationDialogAsync()
        {
            var owner = EltadorWindow.GetWindow(this);
            // `PromptForUnsavedChangesAsync` handles the Save, No and Cancel results of this
            // dialog.
            return await MessageBox.ShowAsync(
                owner,
                CollaborationStrings.UnsavedChanges_Title,
                CollaborationStrings.UnsavedChanges_Body,
                builder => builder
                    .WithSaveButton()
                    .WithDiscardButton()
                    .WithCancelButton());
        }

        private async Task<bool> ShowDeleteConfirmationDialogAsync()
        {
            var owner = EltadorWindow.GetWindow(this);
            // Returns true only for OK. Cancel or closing the dialog gives false.
            return await MessageBox.ShowAsync(
                owner,
                CollaborationStrings.Issue_DeletionConfirmation_Title,
                CollaborationStrings.Issue_DeletionConfirmation_Body,
                builder => builder
                    .WithOkButton(CollaborationStrings.Issue_DeletionConfirmation_Title)
                    .WithCancelButton()) == DialogResult.OK;
        }

        private async Task<bool> ShowImportConfirmationDialogAsync()
        {
            var owner = EltadorWindow.GetWindow(this);
            // Returns true only for OK, so closing the dialog counts as declining the import.
            return await MessageBox.ShowAsync(
                owner,
                CollaborationStrings.Issue_ImportConfirm_Title,
                CollaborationStrings.Issue_ImportConfirm_Body,
                builder => builder
                    .WithOkButton()
                    .WithCancelButton(),
                icon: MessageBox.QuestionIcon) == DialogResult.OK;
        }

        private Task ShowMessageAsync(string message, string? title = null, EltadorIcon? icon = null)
        {
            var owner = EltadorWindow.GetWindow(this);
            // The owner is the panel's window, and a null title is passed straight through.
            return MessageBox.ShowAsync(owner, title, message, icon: icon);
        }

        private Task ShowErrorAsync(string message, string? title = null)
        {
            // Same as `ShowMessageAsync` but with the error icon.
            return ShowMessageAsync(message, title, MessageBox.ErrorIcon);
        }

        private async Task OpenSettingsWindowAsync(CollaborationSettingsViewModel viewModel)
        {
            try
            {
                // The field references the window only while the dialog is open. The finally
                // clears it even if showing the dialog throws.
                _collaborationSettingsWindow = new CollaborationSettingsWindow(viewModel)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };

                await _collaborationSettingsWindow.ShowDialog(EltadorWindow.GetWindow(this));
            }
            finally
            {
                _collaborationSettingsWindow = null;
            }
        }

        public async Task<bool> ExportAllIssuesToBcfAsync(ICollection<IEmbeddedCollaborationIssue> issues, IEmbeddedCollaborationIssuesProvider issuesProvider)
        {
            // The suggested file name is the active document's name plus `.bcfzip`.
            string documentName = _rendererActiveDocumentObserver.Source.Name;

            var storageProvider = TopLevel.GetTopLevel(this)!.StorageProvider;
            var saveFileOptions = new FilePickerSaveOptions
            {
                DefaultExtension = ".bcfzip",
                SuggestedFileName = $"{documentName}.bcfzip",
                FileTypeChoices = $"{CollaborationStrings.Issue_BcfZipName}|*.bcfzip".GetFilePickerTypesList(),
                Title = CollaborationStrings.Issue_ExportButton
            };

            IStorageFile? storageFile = await storageProvider.SaveFilePickerAsync(saveFileOptions);
            // A null file means the save picker was dismissed, so false is returned. Exceptions
            // from `ExportAsync` are not caught here and reach the caller.
            if (storageFile is not null)
            {
                await _bcfImporterExporter.ExportAsync(issues, issuesProvider, documentName, storageFile.TryGetLocalPath()!);
                return true;
            }

            return false;
        }
    }
}
