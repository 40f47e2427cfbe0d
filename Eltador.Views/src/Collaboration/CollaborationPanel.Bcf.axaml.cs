/*
 * Handles the collaboration panel's BCF issue import and export, plus the error messages for
 * failed operations and screenshots. Import asks for a BCF project file, imports it into the issue
 * provider under the active document's name, and reports the result by its import state. Export
 * goes through the view model, which calls back into a save-dialog method here; the click handler
 * wraps that call with a busy cursor, a pending flag and error reporting.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.Localization;
using Eltador.Cad.Documents;
using Eltador.Collaboration.Chaos;
using Eltador.Controls.Collaboration;
using Eltador.ExtensionMethods;
using Eltador.ExtensionMethods.ExpectException;
using Eltador.FileFormats;
using Eltador.Localization;
using Eltador.Telemetry;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Collaboration.Bcf;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.Renderer.WindowObservers;
using Eltador.Views.BuildingConfigurator;
using Eltador.Views.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eltador.Views.Collaboration
{
    public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
    {
        /// <summary>
        /// Set true for the whole run of OnExportAllIssues and reset in its finally block, so it
        /// also clears when the export fails.
        /// </summary>
        private bool _importExportIsPending;
        /// <summary>
        /// Picks the message from the exception type, and uses the operation name both in the body
        /// text and as the second argument of ShowErrorAsync.
        /// </summary>
        private async Task ShowOperationErrorAsync(Exception ex, string operationName)
        {
            if (ex is OperationCanceledException)
            {
                // Task was canceled, so no error handling is required
                return;
            }

            if (ex is DocumentClosedException documentClosedException)
            {
                await ShowErrorAsync(
                    string.Format(Localization.Collaboration.Issues_SaveError_DocumentClosed_Body, documentClosedException.Document.Name),
                    operationName);
            }
            else if (ex is HttpRequestException || ex is IOException)
            {
                // Network and file errors carry a useful message, so it is added below the generic
                // text after a blank line.
                await ShowErrorAsync(string.Format(Localization.Miscellaneous.Generic_OperationError_Body, operationName) + "\n\n" + ex.Message,
                    operationName);
            }
            else
            {
                await ShowErrorAsync(string.Format(Localization.Miscellaneous.Generic_OperationError_Body, operationName), operationName);
            }
        }
        /// <summary>
        /// Returns true only when an import succeeds, and false when the user cancels the file
        /// prompt or the import fails.
        /// </summary>
        private async Task<bool> ImportIssuesFromBcfAsync(IEmbeddedCollaborationIssuesProvider issuesProvider)
        {
            var bcfProjectPath = await PromptForBcfProjectFileAsync();
            // A null or empty path means no file was chosen, so the import is dropped without any
            // message.
            if (string.IsNullOrEmpty(bcfProjectPath))
            {
                return false;
            }

            var documentName = _rendererActiveDocumentObserver.Source.Name;
            var importBcfProject = await _bcfImporterExporter.ImportAsync(issuesProvider, documentName, bcfProjectPath);

            switch (importBcfProject.State)
            {
                case BcfImportStates.Success:
                    // The import can succeed while some issues are invalid; those are listed with
                    // the file's name rather than its full path.
                    await DisplayInvalidIssuesIfAnyAsync(importBcfProject.InvalidIssues, Path.GetFileName(bcfProjectPath));
                    return true;

                case BcfImportStates.InvalidProject:
                    await MessageBox.ShowAsync(
                        EltadorWindow.GetWindow(this),
                        Localization.Collaboration.Issue_ImportInvalidProject_Title,
                        string.Format(Localization.Collaboration.Issue_ImportInvalidProject_Body, importBcfProject.BcfProjectName, documentName),
                        footerBuilder => footerBuilder.WithOkButton());

                    // The user is told the project doesn't match the document and is asked for
                    // another file. This repeats until an import succeeds, fails some other way,
                    // or the prompt is cancelled. The result of that last attempt is returned.
                    var add = await ImportIssuesFromBcfAsync(issuesProvider);
                    return add;

                default:
                    await MessageBox.ShowAsync(
                        EltadorWindow.GetWindow(this),
                        Localization.Collaboration.Issue_ImportError_Title,
                        Localization.Collaboration.Issue_ImportError_Body,
                        footerBuilder => footerBuilder.WithOkButton());
                    return false;
            }
        }
        /// <summary>
        /// Used as the callback for the view model's export. Exceptions from the export are not
        /// caught here, so they reach OnExportAllIssues.
        /// </summary>
        private async Task<bool> ExportAllIssuesToBcfAsync(ICollection<IEmbeddedCollaborationIssue> issues, IEmbeddedCollaborationIssuesProvider issuesProvider)
        {
            var documentName = _rendererActiveDocumentObserver.Source.Name;
            var storageFile = await TopLevel.GetTopLevel(this).StorageProvider.SaveFilePickerAsync(new()
                {
                    DefaultExtension = ".bcfzip",
                    SuggestedFileName = $"{documentName}.bcfzip",
                    FileTypeChoices = $"{Localization.Collaboration.Issue_BcfZipName}|*.bcfzip".GetFilePickerTypesList(),
                    Title = Localization.Collaboration.Issue_ExportButton
                }
            );

            // A null result means the save dialog was closed without choosing a file, so false is
            // returned and no success message appears.
            if (storageFile is null)
            {
                return false;
            }

            await _bcfImporterExporter.ExportAsync(issues, issuesProvider, documentName, storageFile.TryGetLocalPath());
            return true;
        }
        /// <summary>
        /// This is an async void event handler, so the catch blocks keep every exception inside it.
        /// An IOException also shows its message.
        /// </summary>
        private async void OnExportAllIssues(object sender, RoutedEventArgs e)
        {
            _importExportIsPending = true;

            try
            {
                Cursor = new Cursor(StandardCursorType.AppStarting);
                e.Handled = true;
                // The view model receives this class's export method as a delegate and returns its
                // true or false result.
                var success = await _viewModel.ExportAllIssuesToBcfAsync(ExportAllIssuesToBcfAsync);
                if (success)
                {
                    await ShowMessageAsync(Localization.Collaboration.Issue_ExportSuccess_Body);
                }
            }
            catch (IOException ex)
            {
                await ShowErrorAsync(Localization.Collaboration.Issue_ExportError_Body + $"\n{ex.Message}");
            }
            catch (Exception)
            {
                await ShowErrorAsync(Localization.Collaboration.Issue_ExportError_Body);
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so the busy cursor and the
                // pending flag are always reset.
                Cursor = new Cursor(StandardCursorType.Arrow);
                _importExportIsPending = false;
            }
        }
        private async Task ShowScreenshotErrorAsync(Exception ex)
        {
            if (ex is OperationCanceledException)
            {
                // Task was canceled, so no error handling is required
                return;
            }

            // When a capture is already in progress, the screenshot title and the exception
            // message are put into the shared error text.
            if (ex is CaptureStateCouldNotOccupyException)
            {
                await ShowErrorAsync(string.Format(Localization.Commands.Shared_Error_CaptureInProgress_Body, Localization.Commands.TakeScreenshot_Save_Title, ex.Message));
            }
            else
            {
                await ShowErrorAsync(Localization.Collaboration.Issue_ScreenshotError_Body);
            }
        }
    }
}
