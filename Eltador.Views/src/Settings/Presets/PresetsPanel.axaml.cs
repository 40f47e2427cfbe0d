/*
 * Code-behind for a presets list panel. It resolves its view model from the container, sets it as
 * the data context, and routes list selection, search typing, inline creation and the routed
 * commands (duplicate, save to file, reset, delete, import, rename) to async view model methods.
 * Search typing is debounced by a 200 ms dispatcher timer, whose tick then filters the preset
 * collection. Creation and activation show a modal progress overlay around the awaited call. Most
 * command failures go through one helper that turns the exception into a message box. Inline
 * creation begins a modification operation on the view model when the box opens and ends it when
 * the box closes, and New_CanExecute reads that state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using Eltador.Localization;
using Eltador.ViewModels.Presets;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Autofac;

namespace Eltador.Views.Settings.Presets
{
    public partial class PresetsPanel : UserControl
    {
        /// <summary>
        /// File type used both for the save dialog and as one of the import filters.
        /// </summary>
        private static readonly FilePickerFileType PresetFileType = new FilePickerFileType(VisualSettings.Preset_SaveToFile_Filename)
        {
            Patterns = new[] { "*.json" },
            MimeTypes = new[] { "application/json" },
        };
        /// <summary>
        /// Combined filter covering both formats, listed first in the import dialog's filter list.
        /// </summary>
        private static readonly FilePickerFileType AllFileTypes = new FilePickerFileType(VisualSettings.ImportPreset_AllSupportedFormats_Name)
        {
            Patterns = new[] { "*.json", "*.xml" },
            MimeTypes = new[] { "application/json", "application/xml" },
        };
        /// <summary>
        /// Filter for the older XML settings format, offered only on import.
        /// </summary>
        private static readonly FilePickerFileType LegacyFileType = new FilePickerFileType(VisualSettings.ImportPreset_LegacySettings_Name)
        {
            Patterns = new[] { "*.xml" },
            MimeTypes = new[] { "application/xml" },
        };

        // ReSharper disable MemberCanBePrivate.Global
        public static readonly RoutedCommand DuplicatePresetCommand = new RoutedCommand("DuplicatePreset");
        /// <summary>
        /// The handlers cast the command parameter differently: duplicate and reset expect a Guid,
        /// save-as-file and delete expect a PresetViewModel, and import ignores it.
        /// </summary>
        public static readonly RoutedCommand SavePresetAsFileCommand = new RoutedCommand("SavePresetAsFile");
        public static readonly RoutedCommand ResetPresetToDefaultCommand = new RoutedCommand("ResetPresetToDefault");
        public static readonly RoutedCommand DeletePresetCommand = new RoutedCommand("DeletePreset");
        public static readonly RoutedCommand ImportPresetCommand = new RoutedCommand("ImportPreset");
        // ReSharper restore MemberCanBePrivate.Global

        private readonly DispatcherTimer _searchTimer;
        /// <summary>
        /// Id of a freshly duplicated preset whose renamer has not loaded yet;
        /// PresetRenamer_OnLoaded consumes it and sets it back to null.
        /// </summary>
        private Guid? _duplicatedId;

        public PresetsPanel()
        {
            // Each keystroke restarts this 200 ms interval, so filtering runs once, 200 ms after
            // the last change.
            _searchTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };

            // One view model is resolved per panel instance and disposed again in the Unloaded
            // handler below.
            DataContext = ViewModel = AvaloniaContext.Current.Resolve<PresetsPanelViewModel>();

            // Only changes to the two properties that New_CanExecute reads trigger a command
            // requery.
            PropertyChangedWeakEventManager.AddHandler(
                ViewModel,
                handler: RefreshCommandCanExecute,
                optionalState: this,
                "CanCreateNewPreset", "PresetModificationOperationInProgress");

            // Changes to the preset collection also requery, so commands whose availability
            // depends on the list, such as delete, are reevaluated.
            CollectionChangedWeakEventManager.AddHandler(ViewModel.Presets, RefreshCommandCanExecute, this);

            InitializeComponent();

            // Stopping the timer keeps a pending filter tick from reaching the disposed view
            // model.
            Unloaded += (a, b) =>
            {
                _searchTimer.Stop();
                ViewModel.Dispose();
                DataContext = null;
            };
            // As each list container is prepared, it is compared with the view model's selected
            // preset, so the selected item is marked even when its container is created later.
            PresetsList.ContainerPrepared += ItemContainerGenerator_Materialized;
            _searchTimer.Tick += FilterPresets;
        }

        /// <summary>
        /// Static because it only forwards to the global requery; sender and arguments are ignored.
        /// </summary>
        private static void RefreshCommandCanExecute(object sender, EventArgs e)
        {
            RoutedCommand.InvalidateRequerySuggested();
        }

        private void PresetsSearch_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Stop followed by Start restarts the interval. For example, with two keystrokes 100
            // ms apart, the filter runs once, 200 ms after the second.
            _searchTimer.Stop();
            _searchTimer.Start();
        }

        private void FilterPresets(object sender, EventArgs e)
        {
            // Stopped so the tick fires once per burst of typing instead of every 200 ms.
            _searchTimer.Stop();
            ViewModel.Presets.Filter(p => SearchQueryContainsPresetName(p.Name));
        }

        /// <summary>
        /// Checks whether the current query occurs in the name, ignoring case. An empty query
        /// matches every name, and a query of "dark" matches "Dark Mode".
        /// </summary>
        private bool SearchQueryContainsPresetName(string name)
        {
            return string.IsNullOrEmpty(PresetsSearch.Text)
                || name.IndexOf(PresetsSearch.Text, StringComparison.CurrentCultureIgnoreCase) != -1;
        }

        private async void PresetsList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedPreset = e.AddedItems.OfType<PresetViewModel>().FirstOrDefault();
            // Skips events that only remove items, and skips re-selection of the preset that is
            // already selected.
            if (selectedPreset != null && ViewModel.SelectedPreset != selectedPreset)
            {
                ViewModel.SelectedPreset = selectedPreset;

                // The overlay only appears if activation takes longer than 200 ms. The
                // continuation runs on the UI context, and only when the delay completes without
                // being cancelled.
                var cts = new CancellationTokenSource();
                var assignOperationTask = Task.Delay(200, cts.Token)
                    .ContinueWith(t => ModalOperation.SetModalOperation(this, new ModalOperation(VisualSettings.Preset_Activate_Button, new ProgressBar { IsIndeterminate = true }, null)),
                                  cts.Token,
                                  TaskContinuationOptions.OnlyOnRanToCompletion,
                                  TaskScheduler.FromCurrentSynchronizationContext());

                try
                {
                    await ViewModel.UpdateActivePresetAsync();
                }
                catch (Exception ex)
                {
                    await HandlePresetExceptionAsync(ex, VisualSettings.Preset_Activate_Button);
                }
                finally
                {
                    // Cancelling before the 200 ms elapse suppresses the overlay. The source is
                    // disposed only after the delay task finishes, and the overlay is cleared
                    // whether or not it was ever set.
                    cts.Cancel();
                    assignOperationTask.ContinueWith(t => cts.Dispose());
                    ModalOperation.ClearModalOperation(this, null);
                }
            }
        }

        private void ItemContainerGenerator_Materialized(object sender, ContainerPreparedEventArgs e)
        {
            var item = (ListBoxItem)e.Container;
            // Reference comparison: the container's content must be the same view model instance
            // as the selection.
            if (item.Content == ViewModel.SelectedPreset)
            {
                item.IsSelected = true;
            }
        }

        private void PresetsPanel_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Brings a preexisting selection into view once the panel is shown.
            if (PresetsList.SelectedItem != null)
                PresetsList.ScrollIntoView(PresetsList.SelectedItem);
        }

        private void New_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Creation is blocked while the view model disallows it and while another
            // modification, such as the inline creation box, is open.
            e.CanExecute = ViewModel.CanCreateNewPreset && !ViewModel.PresetModificationOperationInProgress;
            e.Handled = true;
        }

        private void New_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            ShowCreatePresetTextBox();
        }

        /// <summary>
        /// Opens the inline creation box, prefilled with the next valid name and bound to a
        /// placeholder view model with a default id.
        /// </summary>
        private void ShowCreatePresetTextBox()
        {
            var presetName = ViewModel.GetNextValidPresetName();
            var placeholderPreset = new PresetViewModel(default, ViewModel) { Name = presetName };

            CreatePresetTextBox.DataContext = placeholderPreset;
            CreatePresetTabs.SelectedItem = CreatePresetEditGrid;

            // Focus and select-all let typing replace the suggested name straight away.
            CreatePresetTextBox.Focus();
            CreatePresetTextBox.SelectAll();

            // From here New_CanExecute returns false until HideCreatePresetTextBox ends the
            // operation, so a second creation box cannot open.
            ViewModel.BeginPresetModificationOperation();
        }

        /// <summary>
        /// Shared exit for Escape, Cancel and every finished creation attempt. It switches back to
        /// the label and clears the text.
        /// </summary>
        private void HideCreatePresetTextBox()
        {
            CreatePresetTabs.SelectedItem = CreatePresetLabel;
            CreatePresetTextBox.Text = string.Empty;
            ViewModel.EndPresetModificationOperation();
        }

        private void PresetsPanel_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Only a left-button press executes the New command, with the pressed element as the
            // target, so its CanExecute rules still apply.
            PointerUpdateKind clickType = e.GetCurrentPoint(null).Properties.PointerUpdateKind;

            // Only leftClick is relevant for adding a preset
            if (clickType == PointerUpdateKind.LeftButtonPressed)

                ApplicationCommands.New.Execute(default, (IInputElement)sender);
        }

        private async void PresetList_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape abandons creation. Enter creates the preset, but only while the text box has
            // no validation errors.
            if (e.Key == Key.Escape)
            {
                HideCreatePresetTextBox();
                e.Handled = true;
            }
            else if (e.Key == Key.Enter && !DataValidationErrors.GetHasErrors(CreatePresetTextBox))
            {
                var presetName = CreatePresetTextBox.Text.Trim();

                // Clears the search when the new name would not match it, so the created preset is
                // not hidden by the filter.
                if (!SearchQueryContainsPresetName(presetName))
                {
                    PresetsSearch.Text = null;
                }

                ModalOperation.SetModalOperation(this, new ModalOperation(VisualSettings.CreatePreset_Text, new ProgressBar { IsIndeterminate = true }, null));

                try
                {
                    await ViewModel.CreateNewPresetAsync(presetName);
                }
                catch (Exception ex)
                {
                    await HandlePresetExceptionAsync(ex, VisualSettings.CreatePreset_Text);
                }
                finally
                {
                    ModalOperation.ClearModalOperation(this, null);
                }

                // The box is hidden after the attempt even when creation failed and an error was
                // shown.
                HideCreatePresetTextBox();
            }
        }

        private async void DuplicatePresetCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The new preset's id is stored so that its renamer can start renaming once it
                // loads.
                var duplicatedPreset = await ViewModel.DuplicatePresetAsync((Guid)e.Parameter!);
                _duplicatedId = duplicatedPreset.Id;
            }
            catch (Exception ex)
            {
                await HandlePresetExceptionAsync(ex, VisualSettings.Preset_Duplicate_Button);
            }
        }

        private void PresetRenamer_OnLoaded(object? sender, RoutedEventArgs e)
        {
            // Each renamer checks on load, and only the one for the duplicated preset begins
            // renaming. The id is then cleared so this happens once.
            if (_duplicatedId != null)
            {
                PresetRenamer renamer = (PresetRenamer)sender!;
                if (renamer.ViewModel.Id == _duplicatedId)
                {

                    renamer.BeginRenaming(_duplicatedId);
                    _duplicatedId = null;
                }
            }
        }

        private async void SavePresetAsFileCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var preset = (PresetViewModel)e.Parameter!;
            var saveFileOptions = new FilePickerSaveOptions()
            {
                Title = VisualSettings.PresetSave_Title,
                SuggestedFileName = preset.Name + PresetsPanelViewModel.PresetExtension,
                FileTypeChoices = new[] { PresetFileType }
            };
            // The picker result is null when the dialog is cancelled, and nothing is saved in that
            // case.
            IStorageFile? file = await ((TopLevel)VisualRoot!).StorageProvider.SaveFilePickerAsync(saveFileOptions);
            if (file != null)
            {
                try
                {
                    await ViewModel.SavePresetToFileAsync(preset.Id, file.TryGetLocalPath());
                }
                catch (Exception ex)
                {
                    await HandlePresetExceptionAsync(ex, VisualSettings.PresetSave_Title);
                }
            }
        }

        private async void ResetPresetToDefaultCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                await ViewModel.ResetPresetToDefaultAsync((Guid)e.Parameter!);
            }
            catch (Exception ex)
            {
                await HandlePresetExceptionAsync(ex, VisualSettings.Preset_Reset_Button);
            }
        }

        private void DeletePresetCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // At least one preset must remain: with a total of one, delete is disabled.
            e.CanExecute = ViewModel.TotalPresetCount > 1;
        }

        private async void DeletePresetCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var presetVM = (PresetViewModel)e.Parameter!;
            try
            {
                var mainWindow = (EltadorWindow)VisualRoot!;
                string title = VisualSettings.DeletePreset_Title;
                string content = string.Format(VisualSettings.DeletePreset_Body, presetVM.Name);

                // Asks for confirmation. Any result other than OK, including Cancel, returns
                // without deleting.
                var dialogResult = await MessageBox.ShowAsync(
                    mainWindow,
                    title,
                    content,
                    b => b.WithOkButton(VisualSettings.Preset_Delete_Button)
                        .WithCancelButton());

                if (dialogResult != DialogResult.Ok)
                {
                    return;
                }

                await ViewModel.DeletePresetAsync(presetVM.Id);
            }
            catch (Exception ex)
            {
                await HandlePresetExceptionAsync(ex, VisualSettings.Preset_Delete_Button);
            }
        }

        private async void ImportPresetCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IReadOnlyList<IStorageFile> file = await ((TopLevel)VisualRoot!).StorageProvider.OpenFilePickerAsync(
                    new FilePickerOpenOptions()
                    {
                        FileTypeFilter = new List<FilePickerFileType>() { AllFileTypes, PresetFileType, LegacyFileType },
                        AllowMultiple = false,
                    });

            // A cancelled picker yields an empty list, and the method returns without importing.
            if (file.Count != 1)
                return;

            try
            {
                await ViewModel.ImportPresetAsync(file.SingleOrDefault()?.TryGetLocalPath());
            }
            catch (Exception ex)
            {
                // Import passes a dedicated generic message, used when the exception matches no
                // specific case.
                await HandlePresetExceptionAsync(ex, VisualSettings.PresetImport_ErrorOccurred_Title, VisualSettings.PresetImport_ErrorOccurred_Body);
            }
        }

        private void PresetRename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = e.Parameter is PresetReference;
        }

        /// <summary>
        /// Runs synchronously: the dispatcher is pumped until the rename task finishes instead of
        /// awaiting it. Because no await rethrows, a fault is read from the task, and the catch
        /// block handles only exceptions thrown directly.
        /// </summary>
        private void PresetRename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var model = (PresetReference)e.Parameter!;
            try
            {
                Task renameTask = ViewModel.RenamePresetAsync(model.Id, model.Name);
                // mitigation for deadlock occurring when renaming and changing panels
                EltadorApp.RunDispatcherUntilTaskCompletes(renameTask);
                if (renameTask.IsFaulted)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    EltadorApp.RunDispatcherUntilTaskCompletes(HandlePresetExceptionAsync(renameTask.Exception!.InnerException!, VisualSettings.Preset_Rename_Button));
                }
            }
            catch (Exception ex)
            {
                EltadorApp.RunDispatcherUntilTaskCompletes(HandlePresetExceptionAsync(ex, VisualSettings.Preset_Rename_Button));
            }
        }

        Task HandlePresetExceptionAsync(Exception ex, string operationName, string genericMessageOverride = null)
        {
            // The first matching arm wins. Read and write errors name the preset and the document,
            // IOException shows its own message, and anything else uses the override or the shared
            // generic title.
            string message = ex switch
            {
                PresetWriteException writeException => string.Format(VisualSettings.Preset_WriteError_Body, writeException.Preset.Name, writeException.Document.Name),
                PresetReadException readException => string.Format(VisualSettings.Preset_ReadError_Body, readException.Preset.Name, readException.Document.Name),
                IOException => ex.Message,
                _ => genericMessageOverride ?? Commands.Shared_GenericError_Title
            };

            var window = EltadorWindow.GetWindow(this);
            return MessageBox.ShowAsync(
                window,
                operationName,
                message,
                b => b.WithOkButton());
        }

        /// <summary>
        /// Click counterpart of the Enter path in PresetList_OnKeyDown, with the same validation
        /// check, search reset, overlay and hiding.
        /// </summary>
        private async void ConfirmCreation_OnClick(object? sender, RoutedEventArgs e)
        {
            if (DataValidationErrors.GetHasErrors(CreatePresetTextBox))
                return;

            var pName = CreatePresetTextBox.Text.Trim();

            if (!SearchQueryContainsPresetName(pName))
            {
                PresetsSearch.Text = null;
            }

            ModalOperation.SetModalOperation(this, new ModalOperation(VisualSettings.CreatePreset_Text, new ProgressBar {IsIndeterminate = true}, null));

            try
            {
                await ViewModel.CreateNewPresetAsync(pName);
            }
            catch (Exception ex)
            {
                await HandlePresetExceptionAsync(ex, VisualSettings.CreatePreset_Text);
            }
            finally
            {
                ModalOperation.ClearModalOperation(this, null);
            }

            HideCreatePresetTextBox();
            e.Handled = true;
        }

        /// <summary>
        /// Cancelling only hides the box, which also ends the modification operation.
        /// </summary>
        private void CancelCreation_OnClick(object? sender, RoutedEventArgs e)
        {
            HideCreatePresetTextBox();
            e.Handled = true;
        }
    }
}
