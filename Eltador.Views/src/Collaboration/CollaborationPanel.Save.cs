/*
 * Saves the issue being edited through the view model, lets the user pick a camera position for a
 * new issue, refreshes viewport screenshots, and shows the panel's confirmation and error dialogs.
 * SaveAsync holds a shutdown keep-alive scope and sets _saveIsPending, a busy cursor and a
 * ModalOperation while the commit runs, and its finally block resets all three on success, failure
 * or cancellation. The position pick keeps its cancellation source in _positionSelectCancel, which
 * is disposed and cleared when the pick ends, after which command states are requeried.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.Accessibility;
using Eltador.AvaloniaTheme.Extensions;
using Eltador.AvaloniaTheme.Properties;
using Eltador.Common.Features;
using Eltador.Common.Lifetimes;
using Eltador.Common.Modern.Utilities;
using Eltador.Common.Modern.Utilities.Maths;
using Eltador.Core;
using Eltador.FeatureFlags;
using Eltador.Localization;
using Eltador.ViewModels;
using Eltador.ViewModels.Cad;
using Eltador.ViewModels.Collaboration;
using Eltador.Views.Collaboration;
using GlmSharp;

namespace Eltador.Views.Collaboration;

public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
{
    private async Task<bool> SaveAsync()
    {
        // Throws before any panel state is touched, so nothing needs resetting.
        if (_viewModel.IssuesProvider is null)
        {
            throw new InvalidOperationException("No issues provider");
        }

        // The using declaration disposes the scope only when the method returns, after the finally
        // block below has run.
        using var saveKeepAliveScope = _shutdownManager.BeginKeepAliveScope($"{nameof(CollaborationPanel)}.{nameof(SaveAsync)}");
        _saveIsPending = true;
        Cursor = new Cursor(StandardCursorType.AppStarting);

        // Null when the provider cannot cancel; the token then falls back to default and the modal
        // operation gets no source to cancel.
        using var cancellationTokenSource = _viewModel.IssuesProvider.SupportsCancellation ? new CancellationTokenSource() : null;

        try
        {
            // The snapshot lets the check after the await tell whether the user switched to
            // another issue while the save ran.
            var editingIssue = EditingIssue;

            // Refuses to save an issue that belongs to a different document than the provider's,
            // or when the renderer's active document is not accessible. It returns false without
            // calling the provider, and the finally block still resets the cursor and pending
            // flag.
            if (editingIssue.Document != _viewModel.IssuesProvider.Document || _rendererActiveDocumentObserver.IsSourceAccessible == false)
            {
                await ShowErrorAsync(null, string.Format(Eltador.Localization.Collaboration.Issues_SaveError_WrongDocument_Body, editingIssue.Document.Name));
                return false;
            }

            var issue = _viewModel.IssuesProvider.CreateIssue(editingIssue.Issue);

            // The commit task is started but not awaited here, so the modal progress operation
            // below is shown while it runs.
            var result = _viewModel.CommitIssueAsync(new CollaborationIssueSaveArgs
                {
                    Issue = issue,
                    Comment = editingIssue.CommentInputText,
                    Username = _viewModel.GetUserData()
                },
                cancellationTokenSource?.Token ?? default);

            // A new issue gets the create label on the modal operation; an existing one gets the
            // generic save label.
            var saveText = issue.IsNewIssue() ? Eltador.Localization.Collaboration.CreateIssue_Button : Miscellaneous.Generic_Save_Button;
            ModalOperation = new ModalOperation(saveText,
                BuildProgressBar(),
                cancellationTokenSource);

            var view = IssuesList;
            var savedIssue = await result;
            // Selects the saved issue in the list captured before the await.
            view.SelectedItem = savedIssue;

            // The active issue is cleared only if the user is still on the issue that was saved,
            // so a different edit opened meanwhile is kept.
            if (EditingIssue == editingIssue)
            {
                _viewModel.ActiveIssue = null;
                if (IssuesList.SelectedItem is not null)
                {
                    IssuesList.ScrollIntoView(IssuesList.SelectedItem);
                }
            }

            return true;
        }
        catch (Exception e)
        {
            // Every failure, cancellation included, goes to the shared provider error handler and
            // yields false.
            await HandleProviderOperationErrorAsync(e, Miscellaneous.Generic_Save_Button);
            return false;
        }
        finally
        {
            _saveIsPending = false;
            ModalOperation = null;
            Cursor = new Cursor(StandardCursorType.Arrow);
        }
    }

    /// <summary>
    /// When the pick is cancelled, the handler returns early and skips the camera update at the
    /// end.
    /// </summary>
    private async void OnAddIssueAtCameraPositionClicked(object sender, RoutedEventArgs e)
    {
        var viewport = (IViewport)((CommandRoutedEventArgs)e).Parameter;
        try
        {
            _positionSelectCancel = new CancellationTokenSource();
            ModalOperation = new ModalOperation(Eltador.Localization.Collaboration.Issue_SetPosition_Name,
                Eltador.Localization.Collaboration.Issue_SetPositon_HelpText,
                _positionSelectCancel);
            // Marked handled before the first await, because routing continues as soon as the
            // handler yields.
            e.Handled = true;
            await _viewModel.WaitForNewIssuePositionAsync(viewport, _positionSelectCancel.Token);
        }
        catch (OperationCanceledException)
        {
            // The finally block still runs before this return.
            return;
        }
        finally
        {
            Cursor = new Cursor(StandardCursorType.Arrow);
            Focus();
            _positionSelectCancel?.Dispose();
            _positionSelectCancel = null;
            ModalOperation = null;
            // Requeries commands so their enabled state reflects that the modal operation has
            // ended.
            RoutedCommand.InvalidateRequerySuggested(null);
        }

        // Runs only after a completed pick, and only for a viewport whose Image is Guid.Empty
        // while the provider's source is the cloud.
        if (viewport.Image == Guid.Empty && _viewModel.IssuesProvider.Source == CollaborationIssuesSource.Cloud)
        {
            CollaborationIssueView.UpdateCameraPositionCommand.Execute(viewport, this);
        }
    }

    private async Task<bool> ShowIssueDeletionConfirmationAsync()
    {
        EltadorWindow window = EltadorWindow.GetWindow(this);

        string title = Eltador.Localization.Collaboration.Issue_DeletionConfirmation_Title;
        string text = Eltador.Localization.Collaboration.Issue_DeletionConfirmation_Body;
        // The OK button reuses the title text as its label.
        DialogResult result = await MessageBox.ShowAsync(window, title, text, footer => footer.WithOkButton(Eltador.Localization.Collaboration.Issue_DeletionConfirmation_Title).WithCancelButton());
        return result == DialogResult.Ok;
    }

    private async Task<bool> ShowImportConfirmationAsync()
    {
        EltadorWindow window = EltadorWindow.GetWindow(this);

        string title = Eltador.Localization.Collaboration.Issue_ImportConfirm_Title;
        string? text = Eltador.Localization.Collaboration.Issue_ImportConfirm_Body;
        DialogResult result = await MessageBox.ShowAsync(window, title, text, footer => footer.WithOkButton().WithCancelButton(), MessageBox.QuestionIcon);
        return result == DialogResult.Ok;
    }

    private async Task ShowImportSuccessAsync()
    {
        EltadorWindow window = EltadorWindow.GetWindow(this);

        string title = Eltador.Localization.Collaboration.Issue_ImportConfirm_Title;
        string message = Eltador.Localization.Collaboration.Issue_ImportSuccess_Body;
        await MessageBox.ShowAsync(window, title, message, footer => footer.WithOkButton());
    }

    private async Task ShowErrorAsync(string? title, string message, Control? icon = null)
    {
        // If the panel is not loaded, or has no window, the message is dropped without any dialog.
        if (!IsLoaded)
        {
            return;
        }

        EltadorWindow? window = EltadorWindow.GetWindow(this);
        if (window is null)
        {
            return;
        }

        window.Activate();

        // A null title falls back to the general collaboration title.
        await MessageBox.ShowAsync(window, title ?? GeneralSettings.Collaboration_Title, message, footer => footer.WithOkButton(), icon);
    }

    private async Task<DialogResult> AskSaveChangesAsync()
    {
        EltadorWindow window = EltadorWindow.GetWindow(this);

        string title = Eltador.Localization.Collaboration.UnsavedChanges_Title;
        string message = Eltador.Localization.Collaboration.UnsavedChanges_Body;
        // Returns the raw result so the caller can tell save, discard and cancel apart.
        return await MessageBox.ShowAsync(window, title, message, footer => footer.WithSaveButton().WithDiscardButton().WithCancelButton());
    }

    private async void OnUpdateScreenshotCommand(object sender, RoutedEventArgs e)
    {
        var viewport = (IViewport)((CommandRoutedEventArgs)e).Parameter;
        // The camera is set first so the screenshot captures the viewport's current view.
        _collaborationIssueCameraAdapter.SetCameraToCurrentEltadorCamera(viewport);
        await UpdateScreenshotAsync(viewport);
    }

    private async Task UpdateScreenshotAsync(IViewport viewport)
    {
        try
        {
            await _viewModel.CreateViewportScreenshotAsync(viewport);
        }
        catch (Exception e)
        {
            // Screenshot failures go to their own handler instead of propagating out of the async
            // void command handler.
            await HandleScreenshotErrorAsync(e);
        }
        finally
        {
            // Runs after success or failure so commands re-evaluate their availability.
            RoutedCommand.InvalidateRequerySuggested(null);
        }
    }
}
