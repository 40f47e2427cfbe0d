/*
 * Code-behind for a video path editor panel that turns routed commands, key presses and popup
 * triggers into calls on a view model resolved from the container, and into file pickers for
 * loading and saving path files. The panel shares video path state with the rest of the app: it
 * reports unsaved paths through SavePromptRequired, and it shows save, discard or cancel dialogs
 * when asked through IPromptSave or when a path is being removed. Those dialogs run one after
 * another because each one waits on a shared task field before opening. Command availability is
 * re-queried whenever the view model's preview state or keyframe view model changes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Documents;
using Eltador.ExtensionMethods;
using Eltador.ViewModels;
using Eltador.ViewModels.VideoRecording;

namespace Eltador.Views.VideoRecording
{
    public partial class VideoEditPanel : UserControl, IKeyInput, IPromptSave
    {
        /// <summary>
        /// The same instance is set as DataContext in the constructor; the ViewModel property reads
        /// it back through DataContext, so the two match only while DataContext is not replaced.
        /// </summary>
        private readonly VideoEditorViewModel _viewModel;
        /// <summary>
        /// Holds the video paths keyed by document, the active path and the source document; its
        /// InvalidActiveVideoPath and RemovingVideoPath events drive dialogs in this panel.
        /// </summary>
        private readonly VideoCaptureState _videoCaptureState;
        /// <summary>
        /// Loads and saves path files and keeps LastUsedFilePath, which seeds the suggested name
        /// and folder in both file pickers.
        /// </summary>
        private readonly VideoPathFileManager _videoPathFileManager;
        private readonly IShutdownManager _shutdownManager;
        private readonly ILogger _logger;
        /// <summary>
        /// Completes when the most recent save prompt has finished; each new prompt awaits it
        /// first, so prompts never overlap. It starts as an already completed task so the first
        /// prompt does not wait.
        /// </summary>
        private Task<bool> _savePromptCancelledTask;

        /// <summary>
        /// The cast throws InvalidCastException if DataContext is set to another type.
        /// </summary>
        private VideoEditorViewModel ViewModel => (VideoEditorViewModel)DataContext!;

        /// <summary>
        /// Uses the same test as the inner prompt helper, so a path counts only if it is Modified
        /// and has at least one keyframe. For example, a Modified path with zero keyframes gives
        /// false, and null entries are skipped.
        /// </summary>
        public bool SavePromptRequired => _videoCaptureState.VideoPaths.Values.Any(p => p != null && p.KeyframeCount > 0 && p.State == VideoPathState.Modified);

        /// <summary>
        /// Creates the single shared converter instance that is exposed through
        /// TimeStampDisplayConverterInstance.
        /// </summary>
        static VideoEditPanel()
        {
            TimeStampDisplayConverterInstance = new TimeStampDisplayConverter();
        }

        public VideoEditPanel()
        {
            // Must be a completed task before any prompt awaits it.
            _savePromptCancelledTask = Task.FromResult(false);
            AvaloniaContext.Current.Resolve(out _viewModel);
            AvaloniaContext.Current.Resolve(out _videoCaptureState);
            AvaloniaContext.Current.Resolve(out _videoPathFileManager);
            AvaloniaContext.Current.Resolve(out _shutdownManager);
            AvaloniaContext.Current.Resolve(out _logger);
            // DataContext is set before InitializeComponent so that XAML bindings see the view
            // model from the start.
            DataContext = _viewModel;
            
            InitializeComponent();
            
            var applicationState = AvaloniaContext.Current.Resolve<IApplicationState>();
            // Several CanExecute handlers below read IsPreviewing and KeyframeViewModel, so a
            // change to either forces every command to re-query. The handler is weak and lives
            // only as long as the current mode subscription.
            PropertyChangedWeakEventManager.AddHandler(_viewModel, (_, _) => RoutedCommand.InvalidateRequerySuggested(), applicationState.CurrentModeSubscriptionLifetime, nameof(ViewModel.IsPreviewing), nameof(ViewModel.KeyframeViewModel));

            // Both subscriptions are weak, end with the current mode lifetime, and detach
            // themselves through the supplied removal lambdas.
            _videoCaptureState.InvalidActiveVideoPath += WeakEventHandler.Build<ActiveDocumentChangedEventArgs>(OnInvalidActiveVideoPath, applicationState.CurrentModeSubscriptionLifetime, h => _videoCaptureState.InvalidActiveVideoPath -= h);
            _videoCaptureState.RemovingVideoPath += WeakEventHandler.Build<DocumentClosedEventArgs>(VideoCaptureState_RemovingVideoPath, applicationState.CurrentModeSubscriptionLifetime, h => _videoCaptureState.RemovingVideoPath -= h);
        }

        private void OnInvalidActiveVideoPath(object? sender, ActiveDocumentChangedEventArgs e)
        {
            var window = EltadorWindow.GetWindow(this);
            var captionText = Localization.Commands.VideoLoadPath_Title;
            var bodyText = string.Format(Localization.Commands.VideoLoadPath_Error_InvalidPath, e.ActiveDocument.Name);
            // The dialog is fire-and-forget; the handler returns without waiting for OK.
            _ = MessageBox.ShowAsync(window, captionText, bodyText, b => b.WithOkButton());
        }

        /// <summary>
        /// Prompts for each document in turn over a snapshot of the keys, so changes to VideoPaths
        /// made while a dialog awaits do not disturb the loop. It stops at the first Cancel. Save,
        /// Discard and None all continue, and the method returns Ok when no Cancel occurs, even if
        /// no dialog was shown.
        /// </summary>
        public async Task<DialogResult> PromptForUnsavedChangesAsync(bool cancellable)
        {
            using var keepAliveScope = _shutdownManager.BeginKeepAliveScope($"{nameof(VideoEditPanel)}.{nameof(PromptForUnsavedChangesAsync)}");

            foreach (var document in _videoCaptureState.VideoPaths.Keys.ToArray())
            {
                var result = await PromptForUnsavedChangesAsync(document, cancellable);
                if (result == DialogResult.Cancel)
                {
                    return result;
                }
            }

            return DialogResult.Ok;
        }

        /// <summary>
        /// The event handler is synchronous, so it runs the non-cancellable prompt to completion on
        /// the UI thread, pumping messages, before the removal continues. As a result the user can
        /// only save or discard here.
        /// </summary>
        private void VideoCaptureState_RemovingVideoPath(object? sender, DocumentClosedEventArgs e)
        {
            // We need pump messages in this blocking modal UI like UWP part.
            Dispatcher.UIThread.Invoke(() => EltadorApp.RunDispatcherUntilTaskCompletes(PromptForUnsavedChangesAsync(e.Document, false)));
        }

        /// <summary>
        /// Returns None for a null document. Otherwise it queues behind any earlier prompt, shows
        /// at most one decision dialog (repeated if the save picker is dismissed) and returns the
        /// button the user chose.
        /// </summary>
        private async Task<DialogResult> PromptForUnsavedChangesAsync(ICadDocument? document, bool cancellable)
        {
            if (document == null)
            {
                return DialogResult.None;
            }
            
            // Keep the application alive while the save prompt for this document is open,
            // so it cannot be exited before a save or discard decision is explicitly made.
            using var keepAliveScope = _shutdownManager.BeginKeepAliveScope($"{this}_{document.Name}");
            
            // don't allow consecutive save dialogs for the (potentially) same document
            await _savePromptCancelledTask;
            
            // The parameterless call binds to the local function declared below, not to the public
            // overload.
            var promptTask = PromptForUnsavedChangesAsync(); // start _before_ modifying _savePromptCancelledTask
            
            // A later caller waits for this task to finish before opening its own dialog.
            _savePromptCancelledTask = CancelOnExceptionAsync();
            async Task<bool> CancelOnExceptionAsync()
            {
                // Any exception from the prompt becomes true, so the stored task never faults and
                // a later caller's await of it never throws.
                try
                {
                    return await promptTask == DialogResult.Cancel;
                }
                catch
                {
                    return true;
                }
            }

            // Exceptions from the prompt are rethrown here to the caller after the local function
            // has logged them.
            var result = await promptTask;
            
            // once the previous save dialog has been handled, remove the cancellation task
            _savePromptCancelledTask = Task.FromResult(false);
            
            return result;

            async Task<DialogResult> PromptForUnsavedChangesAsync()
            {
                try
                {
                    // Returns None in the same three cases that SavePromptRequired excludes, so a
                    // document that is absent, unmodified or empty never gets a dialog.
                    if (!_videoCaptureState.VideoPaths.TryGetValue(document, out var videoPath)
                        || videoPath.State != VideoPathState.Modified
                        || videoPath.KeyframeCount == 0)
                    {
                        // path nonexistent, or has not been modified - no need to prompt
                        return DialogResult.None;
                    }

                    // Loops only when Save was chosen and the file picker was dismissed; every
                    // other branch returns.
                    while (true)
                    {
                        // The Cancel button is added only when the cancellable argument is true,
                        // so prompts raised by path removal offer just Save and Discard.
                        var result = await MessageBox.ShowAsync(
                            EltadorWindow.GetWindow(this),
                            title: $"{Localization.Commands.VideoSavePath_Title} ({document.Name})",
                            content: string.Format(Localization.Commands.VideoPathSave_SaveOnExit_Body, document.Name),
                            b => b
                                .WithSaveButton()
                                .WithDiscardButton()
                                .WithCancelButton(null, bb => bb.OnCondition(cancellable)));

                        if (result == DialogResult.Save)
                        {
                            // The file picker opens on the last used file's name and folder.
                            var saveFilePath = await RequestSaveFilePathAsync(document, _videoPathFileManager.LastUsedFilePath);
                            if (saveFilePath == null)
                            {
                                // no file chosen - ask again
                                continue;
                            }

                            // After saving, Save is returned to the caller.
                            _videoPathFileManager.SavePath(document, saveFilePath);
                        }
                        else if (result != DialogResult.Cancel)
                        {
                            //User wants to discard path changes
                            _videoCaptureState.LoadVideoPath(document, null);
                        }

                        // Any result other than Save or Cancel takes the branch above and discards
                        // the path by loading null for the document.
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // Logged here, then rethrown; CancelOnExceptionAsync turns the error into true
                    // while the outer await passes it on to the caller.
                    _logger.LogException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the local path of the chosen file, or null when the picker is dismissed or the
        /// chosen item has no local path. The panel must be attached to a top level, because the
        /// result of GetTopLevel is dereferenced without a check.
        /// </summary>
        private async Task<string?> RequestSaveFilePathAsync(ICadDocument document, string lastUsedFilePath)
        {
            var storageProvider = TopLevel.GetTopLevel(this)!.StorageProvider;
            // The filter string pairs a localized name with the *.xml pattern and is turned into
            // picker file types by an extension method. An empty directory is passed when
            // LastUsedFilePath has none.
            var filePicker = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                FileTypeChoices = (Localization.Commands.VideoSavePath_FileType_Name + " (*.xml)|*.xml").GetFilePickerTypesList(),
                SuggestedFileName = Path.GetFileName(lastUsedFilePath),
                SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(Path.GetDirectoryName(lastUsedFilePath) ?? ""),
                Title = $"{Localization.Commands.VideoSavePath_Title} ({document.Name})"
            });
            
            return filePicker?.TryGetLocalPath(); // If user picks no filePath, return null
        }
        
        /// <summary>
        /// Returns the local path of the first selected file, or null when nothing is picked. It
        /// uses the same top level and folder seeding as the save picker.
        /// </summary>
        private async Task<string?> RequestLoadFilePathAsync(ICadDocument document, string lastUsedFilePath)
        {
            var storageProvider = TopLevel.GetTopLevel(this)!.StorageProvider;
            var selectedFile = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions()
            {
                FileTypeFilter = (Localization.Commands.VideoLoadPath_FileType_Name + " (*.xml)|*.xml").GetFilePickerTypesList(),
                SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(Path.GetDirectoryName(lastUsedFilePath) ?? ""),
                Title = $"{Localization.Commands.VideoLoadPath_Title} ({document.Name})"
            });
            
            return selectedFile.Count == 0 
                ? null // If user picks no files, return null
                : selectedFile[0].TryGetLocalPath();
        }
        
        /// <summary>
        /// Opens the button's context menu on a normal click. The button is expected to have a
        /// ContextMenu, because it is used without a null check.
        /// </summary>
        private void VideoPathOverflow_Click(object? sender, RoutedEventArgs e)
        {
            var button = (Button)sender!;
            var contextMenu = button.ContextMenu;
            contextMenu.PlacementTarget = button; //Required to make the placement work correctly.
            contextMenu.Open();
        }

        /// <summary>
        /// New needs a path with length and is blocked during preview.
        /// </summary>
        private void New_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.PathHasLength && !ViewModel.IsPreviewing;
        }

        /// <summary>
        /// Asks for confirmation only when the active path has keyframes; a null active path skips
        /// the question. Handled is set before the first await so routing stops synchronously.
        /// Because this is async void, the catch keeps errors from CreateNewPath from escaping and
        /// shows them instead.
        /// </summary>
        private async void New_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            
            //Require confirmation only if path already has keyframes
            if (_videoCaptureState.ActiveVideoPath?.KeyframeCount > 0)
            {
                var window = EltadorWindow.GetWindow(this);
                var captionText = Localization.VideoEditor.VideoPath_New_Button;
                var bodyText = Localization.VideoEditor.VideoPath_NewConfirm_Body;
                var result = await MessageBox.ShowAsync(
                    window,
                    title: captionText,
                    content: bodyText,
                    b => b.WithYesButton().WithNoButton(),
                    icon: MessageBox.WarningIcon);

                if (result != DialogResult.Yes)
                {
                    return;
                }
            }

            try
            {
                ViewModel.CreateNewPath();
            }
            catch (Exception ex)
            {
                await ShowErrorAsync(ex, Localization.VideoEditor.VideoPath_New_Button);
            }
        }

        private void Open_CanExecute(object? sender, CanExecuteRoutedEventArgs e)

        {
            // Opening a file is allowed whenever no preview is running, even when there is no path
            // length.
            e.CanExecute = !ViewModel.IsPreviewing;
        }

        /// <summary>
        /// Asks before overwriting only when the manager reports CanLoadPath and the active path is
        /// Modified with keyframes. It then shows the open picker and loads only if a file was
        /// chosen. Any exception along the way is shown under the load title.
        /// </summary>
        private async void Open_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            
            try
            {
                if (_videoPathFileManager.CanLoadPath) //Prompt user to confirm loading a new path
                {
                    var path = _videoCaptureState.ActiveVideoPath;
                    // The property pattern is also false when the active path is null, which skips
                    // the question.
                    if (path is { State: VideoPathState.Modified, KeyframeCount: > 0 })
                    {
                        var window = EltadorWindow.GetWindow(this);
                        var title = Localization.Commands.VideoLoadPath_Title;
                        var body = string.Format(Localization.Commands.VideoLoadPath_Overwrite_Body, _videoCaptureState.SourceDocument!.Name);
                        var result = await MessageBox.ShowAsync(
                            window,
                            title: title,
                            content: body,
                            configureFooter: bb => bb.WithYesButton().WithNoButton(),
                            icon: MessageBox.QuestionIcon);

                        if (result != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                }
                
                // SourceDocument is dereferenced here without a check, so it must be set whenever
                // this command can run.
                var openFilePath = await RequestLoadFilePathAsync(_videoCaptureState.SourceDocument!, _videoPathFileManager.LastUsedFilePath);
                if (openFilePath != null)
                {
                    _videoPathFileManager.LoadPath(_videoCaptureState.SourceDocument!, openFilePath);
                }
            }
            catch (Exception ex)
            {
                await ShowErrorAsync(ex, Localization.Commands.VideoLoadPath_Title);

            }
        }

        private void Save_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike New, Save stays enabled during preview.
            e.CanExecute = ViewModel.PathHasLength;
        }

        /// <summary>
        /// Always asks for a target file, seeded from LastUsedFilePath, and saves only if one is
        /// chosen. Errors are shown under the save title.
        /// </summary>
        private async void Save_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            try
            {
                var saveFilePath = await RequestSaveFilePathAsync(_videoCaptureState.SourceDocument!, _videoPathFileManager.LastUsedFilePath);
                if (saveFilePath != null)
                {
                    _videoPathFileManager.SavePath(_videoCaptureState.SourceDocument!, saveFilePath);
                }
            }
            catch (Exception ex)
            {
                await ShowErrorAsync(ex, Localization.Commands.VideoSavePath_Title);
            }
        }

        private void BrowseBack_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            // Clearing the selection is the same step Escape takes in TryHandleInput when no
            // preview is running.
            ViewModel.SelectedKeyframe = null;
            e.Handled = true;
        }

        /// <summary>
        /// Returns at once and runs the dialog later on the dispatcher. The keyframe deleted is the
        /// one selected at the moment Yes is chosen, read after the dialog closes.
        /// </summary>
        private void Delete_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            //Async (non-blocking) MessageBox to avoid causing keyframe selection / scrub to be cancelled due to Pause from key down
            Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var window = EltadorWindow.GetWindow(this);
                var captionText = Localization.Miscellaneous.Generic_Delete_Button;
                var bodyText = Localization.VideoEditor.Keyframe_DeleteConfirm_Body;
                var result = await MessageBox.ShowAsync(
                    window,
                    title: captionText,
                    content: bodyText,
                    b => b.WithYesButton().WithNoButton(),
                    icon: MessageBox.QuestionIcon);

                if (result == DialogResult.Yes)
                {
                    try
                    {
                        ViewModel.DeleteKeyframe(ViewModel.SelectedKeyframe!);
                    }
                    catch (Exception ex)
                    {
                        await ShowErrorAsync(ex, Localization.Miscellaneous.Generic_Delete_Button);
                    }
                }
            });
        }

        private void Replace_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            // Updates the camera of the selected keyframe's view model; KeyframeViewModel must be
            // non-null here.
            ViewModel.KeyframeViewModel!.UpdateCamera();
        }

        private void PreviewVideo_OnCanExecuted(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Preview needs only a path with length, so it stays enabled while a preview is
            // already running.
            e.CanExecute = ViewModel.PathHasLength; 
        }

        private void PreviewVideo_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.StartPreview();
        }

        private void StopVideo_OnCanExecuted(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Stays current because the constructor forces a re-query whenever IsPreviewing
            // changes.
            e.CanExecute = ViewModel.IsPreviewing;
        }

        private void StopVideo_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.StopPreview();
        }

        private void SkipBackwardVideo_OnCanExecuted(object? sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsSkippingAllowed();
        }

        private void SkipBackwardVideo_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.SkipBackward();
        }

        private void SkipForward_OnCanExecuted(object? sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsSkippingAllowed();
        }

        private void SkipForwardVideo_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.SkipForward();
        }
        
        /// <summary>
        /// Skipping needs at least one keyframe and no running preview; both skip directions share
        /// this rule.
        /// </summary>
        private bool IsSkippingAllowed()
        {
            return !ViewModel.IsPreviewing && ViewModel.Keyframes.Count > 0;
        }
        
        /// <summary>
        /// Logs first, then shows the exception message under the given caption with an error icon
        /// and a single OK button.
        /// </summary>
        private async Task ShowErrorAsync(Exception ex, string caption)
        {
            _logger.LogException(ex);

            var window = EltadorWindow.GetWindow(this);
            var captionText = caption;
            var bodyText = ex.Message;
            await MessageBox.ShowAsync(
                window,
                title: captionText,
                content: bodyText,
                b => b.WithOkButton(),
                icon: MessageBox.ErrorIcon);
        }
        
        /// <summary>
        /// Resets the picker to the selected keyframe's timestamp, or to null when no keyframe is
        /// selected, so an uncommitted edit is not left visible.
        /// </summary>
        private void TimestampPopup_Closed(object? sender, EventArgs e)
        {
            //Restore the timer value from the selected keyframe
            TimestampTimer[TimePickerWithSeconds.SelectedTimeProperty] = ViewModel.KeyframeViewModel?.Timestamp;
        }

        private void CanExecute_IfKeyframeEditable(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Enables the keyframe editing commands bound to this handler only when a keyframe is
            // selected and no preview runs.
            e.CanExecute = ViewModel.SelectedKeyframe != null && !ViewModel.IsPreviewing;
        }
        
        /// <summary>
        /// Returns true when the key was consumed. For example, pressing Escape during preview
        /// stops it, a second Escape with a keyframe selected clears the selection, and a third
        /// Escape returns false. When the P or K guards fail, no other case matches, so the method
        /// returns false.
        /// </summary>
        public bool TryHandleInput(PhysicalKey key)
        {
            switch (key)
            {
                case PhysicalKey.P when ViewModel.PathHasLength:
                    ViewModel.StartPreview();
                    return true;
                case PhysicalKey.Escape:
                    if (ViewModel.IsPreviewing) //Stop video playback
                    {
                        ViewModel.StopPreview();
                        return true;
                    }
                    if (ViewModel.SelectedKeyframe != null) //Begin scrubbing
                    {
                        ViewModel.SelectedKeyframe = null;
                        return true;
                    }
                    break;
                case PhysicalKey.K when ViewModel.SelectedKeyframe == null && !ViewModel.IsPreviewing:
                    ViewModel.AppendKeyframe();
                    return true;
                case PhysicalKey.X:
                    // Runs New through the routed command system, the same path a button click
                    // takes.
                    ApplicationCommands.New.Execute(null, this);
                    return true;
                case PhysicalKey.Delete:
                // Both keys route to the Delete command, which confirms asynchronously.
                case PhysicalKey.NumPadDecimal:
                    ApplicationCommands.Delete.Execute(null, this);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Focus and tap both open the path length popup, so keyboard and pointer users reach it
        /// the same way.
        /// </summary>
        private void PathLengthInputBorder_GotFocus(object? sender, GotFocusEventArgs e)
        {
            TimerPopup.Open();
        }

        private void PathLengthInputBorder_Tapped(object? sender, TappedEventArgs e)
        {
            TimerPopup.Open();
        }

        /// <summary>
        /// Opens the timestamp popup on focus or tap, matching the path length input.
        /// </summary>
        private void TimestampInputBorder_GotFocus(object? sender, GotFocusEventArgs e)
        {
            TimestampInputPopup.Open();
        }

        private void TimestampInputBorder_Tapped(object? sender, TappedEventArgs e)
        {
            TimestampInputPopup.Open();
        }
        
        /// <summary>
        /// Assigned once in the static constructor and shared by all instances.
        /// </summary>
        public static readonly IValueConverter TimeStampDisplayConverterInstance;
        
        /// <summary>
        /// One-way converter from TimeSpan to a culture-formatted short time string.
        /// </summary>
        private class TimeStampDisplayConverter : IValueConverter
        {
            public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            {
                // The ticks become a DateTime counted from year one, and "t" shows only its time
                // of day. For example, 1 h 30 min gives "1:30 AM" in en-US and "01:30" in de-DE,
                // and 25 h gives "1:00 AM" because the day part is dropped. A non-TimeSpan value
                // yields UnsetValue so the binding falls back.
                return value is TimeSpan val ? new DateTime(val.Ticks).ToString("t", culture) : AvaloniaProperty.UnsetValue;
            }

            public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            {
                // Display only; conversion back is not supported.
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Opens the time of day popup on focus or tap, like the other input borders.
        /// </summary>
        private void TimeOfDayInputBorder_GotFocus(object? sender, GotFocusEventArgs e)
        {
            TimeOfDayInputPopup.Open();
        }

        private void TimeOfDayInputBorder_Tapped(object? sender, TappedEventArgs e)
        {
            TimeOfDayInputPopup.Open();
        }
    }
}
