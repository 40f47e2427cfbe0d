/*
 * Handles the panel's archive/restore, close and delete buttons, plus the property-change
 * notifications it listens to. Archive and close first await PromptForUnsavedChangesAsync and stop
 * on Cancel, while delete asks for confirmation instead. Archive and delete refuse to act unless
 * the edited issue belongs to the document the issues provider currently serves. They show a busy
 * cursor while awaiting the view model and pass any thrown error to
 * HandleProviderOperationErrorAsync. The two property handlers map property names to renderer
 * updates, command requery, external sync and view-model reactions.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Avalonia.Input;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Collaboration;

namespace Eltador.Views.Collaboration
{
    public partial class CollaborationPanel
    {
        private async void ArchiveButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (EditingIssue.Document != _viewModel.IssuesProvider.Document)
            {
                await this.ShowErrorAsync(string.Format(Localization.Collaboration.Issues_SaveError_WrongDocument_Body, EditingIssue.Document.Name), null);
                
                return;
            }
            
            // The id is captured before the prompt so the issue can be looked up again, by id, in
            // the collection awaited afterwards.
            UInt64 issueId = EditingIssue.Issue.Id;
            
            DialogResult result = await PromptForUnsavedChangesAsync(true);

            if (result == DialogResult.Cancel)
            {
                e.Handled = true;
                
                return;
            }
            
            ReadOnlyObservableCollection<ICollaborationIssue> issueCollection = await _viewModel.Issues;
            
            // The pattern also fails when the issue still exists but is not
            // IArchivableCollaborationIssue, which takes the same error path.
            if (issueCollection.SingleOrDefault(ci => ci.Id == issueId) is not IArchivableCollaborationIssue issue)
            {
                // Issue has been deleted
                _viewModel.ActiveIssue = null;
                
                // The exception argument is null because nothing was thrown; the failure is the
                // missing issue.
                await HandleProviderOperationErrorAsync(null, Localization.Collaboration.Issue_Archive_Button);

                e.Handled = true;

                return;
            }

            // The label follows the current state: an archived issue is being restored, anything
            // else is being archived.
            string taskDescription = issue.IsArchived
                                         ? Localization.Collaboration.Issue_Restore_Button
                                         : Localization.Collaboration.Issue_Archive_Button;
            
            this.Cursor = new Cursor(StandardCursorType.AppStarting);

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            
            // The source passed here is the same one whose token goes to ToggleArchiveIssueAsync,
            // tying the modal to that call.
            ModalOperation = new ModalOperation(taskDescription,
                                                BuildProgressBar(),
                                                cancellationTokenSource);

            try
            {
                await _viewModel.ToggleArchiveIssueAsync(issue, cancellationTokenSource.Token);
                
                _viewModel.ActiveIssue = null;
            }
            catch (Exception exception)
            {
                // On failure the issue is selected again, so the user stays on the issue that
                // could not be toggled.
                _viewModel.ActiveIssue = issue;

                await HandleProviderOperationErrorAsync(exception, taskDescription);
            }
            finally
            {
                // The modal is dropped before the token source is disposed, so it no longer holds
                // a live reference to a disposed source.
                ModalOperation = null;

                this.Cursor = new Cursor(StandardCursorType.Arrow);

                cancellationTokenSource.Dispose();

                e.Handled = true;
            }
        }

        private async void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult result = await PromptForUnsavedChangesAsync(true);

            // Cancel leaves the issue open; any other answer closes it.
            if (result != DialogResult.Cancel)
            {
                _viewModel.ActiveIssue = null;
            }

            e.Handled = true;
        }

        private async void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The cursor is set before the try, so the finally restores it on every path,
            // including the wrong-document early return.
            this.Cursor = new Cursor(StandardCursorType.AppStarting);

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            
            try
            {
                if (EditingIssue.Document != _viewModel.IssuesProvider.Document)
                {
                    await this.ShowErrorAsync(string.Format(Localization.Collaboration.Issue_DeletionError_WrongDocument_Body, EditingIssue.Document.Name), null);
                    
                    return;
                }

                if (await ShowDeleteConfirmationDialogAsync())
                {
                    // Reload, deselection and sync restart happen only when the user confirmed and
                    // the view model reports the delete succeeded.
                    if (await _viewModel.DeleteIssueAsync(EditingIssue.Issue, cancellationTokenSource.Token))
                    {
                        // The list is reloaded with the panel's current sort, so the deleted issue
                        // disappears without changing the order.
                        _viewModel.BeginLoadIssues(GetIssuesSortDescription());

                        _viewModel.ActiveIssue = null;

                        RestartExternalSync();
                    }
                }

                e.Handled = true;
            }
            catch (Exception exception)
            {
                await HandleProviderOperationErrorAsync(exception, Localization.Miscellaneous.Generic_Delete_Button);
            }
            finally
            {
                this.Cursor = new Cursor(StandardCursorType.Arrow);

                cancellationTokenSource.Dispose();
            }
        }

        private void ActiveIssue_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IViewport viewport = sender as IViewport;
            
            // While an issue is being edited, only notifications from a viewport that issue owns
            // get through. With no edited issue, every notification passes.
            if (EditingIssue != null && viewport?.Owner != EditingIssue.Issue)
            {
                return;
            }
            
            switch (e.PropertyName)
            {
                case nameof(IViewport.Position):
                    _rendererIssuesManager.Update(viewport);
                    break;
                
                case IssueStatePropertyName:
                    _rendererIssuesManager.Update(viewport);
                    break;
            }
        }

        private void IssuesProvider_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CanCreateViewportScreenshot":
                    // Asks commands to re-evaluate whether they can run, now that screenshot
                    // capability has changed.
                    RoutedCommand.InvalidateRequerySuggested();
                    break;
                
                case "HasExternalIssueSource":
                    StartExternalSync();
                    break;
                
                case nameof(Issues):
                    ViewModel_OnIssuesLoadedAsync();
                    break;

                case nameof(_viewModel.ActiveIssue):
                    ViewModel_OnActiveIssueChanged();
                    break;

                case nameof(_viewModel.HoveredIssue):
                    ViewModel_OnHoveredIssueChanged();
                    break;

                case nameof(_viewModel.IssuesProvider):
                    // The observer is told about the mode only when a provider is present, using
                    // that provider's source.
                    ICollaborationIssuesProvider provider = _viewModel.IssuesProvider;
                    
                    if (provider != null)
                    {
                        CollaborationObserver.OnModeEntered(provider.Source);
                    }
                    break;
            }
        }
    }
}
