/*
 * Hosts the material editor for the active CAD document: it builds a child dependency scope for
 * each document, resolves the window's view model from it, and rebuilds both whenever the host's
 * active document changes. Unsaved edits are saved automatically when the window loses activation
 * or is closed by the user. All save paths go through SynchronisedSaveAsync, so callers that
 * overlap share one running save. A close whose save fails leaves the window open; a second close
 * attempt after a failure closes it anyway. Command handlers cover export, single and batch import
 * of material packages, the material library and the AI material generator, each reporting
 * failures in a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.EltadorSettings;
using Eltador.ExtensionMethods;
using Eltador.Gui.WindowManagement;
using Eltador.IO;
using Eltador.Localization;
using Eltador.License.Services;
using Eltador.RendererApi;
using Eltador.ViewModels;
using Eltador.ViewModels.Materials;
using Eltador.ViewModels.Materials.Listing;
using JetBrains.Annotations;
using Eltador.ViewModels.Materials.AIMaterialGenerator;
using Eltador.Helper;
using Eltador.Views.Licensing;
using Eltador.ViewModels.Materials.ExchangeableImport;
using Eltador.Views.MaterialLibrary;
using Eltador.Views.Materials.AIMaterialGenerator;

namespace Eltador.Views.Materials
{
    [LicenseRequired]
    public partial class MaterialEditorWindow : EltadorStoredStateWindow
    {
        /// <summary>
        /// Glob pattern turned into picker file types by GetFilePickerTypesList for the export,
        /// import and batch import pickers.
        /// </summary>
        private const string MaterialPackageFileFilter = "*.matpkg";
        /// <summary>
        /// Style class added to the status bar after a successful AI material import;
        /// OnChildFocusChanged clears it again.
        /// </summary>
        private const string SuccessStatus = "Success";

        /// <summary>
        /// Root scope from which each per-document child scope is started in RefreshViewModel.
        /// </summary>
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IShutdownManager _shutdownManager;
        private readonly TryGetRenderingSession _tryGetRenderingSession;
        private readonly ILogger _logger;
        private readonly ICadEnvironment _cadEnvironment;
        private readonly IWindowLicense _windowLicense;
        private readonly SettingsDataProvider _settingsDataProvider;
        private readonly Func<ReplaceExistingMaterialWindow> _replaceExistingMaterialWindowFactory;
        private readonly Func<MaterialTextureOverwriteConfirmationDialog> _materialTextureOverwriteConfirmationDialogFactory;
        private readonly Func<ImportedTexturePathWindow> _texturePathWindowFactory;
        /// <summary>
        /// Resolved as optional, so it can stay null; CanExecuteIf_MaterialLibraryAvailable checks
        /// for that before the library commands run.
        /// </summary>
        private readonly Func<MaterialEntry, MaterialLibraryWindow> _materialLibraryWindowFactory;
        private readonly RecentlyImportedMaterialCache _recentlyImportedMaterialCache;
        private readonly ISelectedMaterialCache _selectedMaterialCache;
        private readonly Func<string, AIMaterialGeneratorWindow> _aiMaterialGeneratorWindowFactory;
        /// <summary>
        /// Child scope for the current document, tagged with that document; several methods read
        /// the document back from its Tag. RefreshViewModel replaces and disposes it, and OnClosed
        /// disposes it.
        /// </summary>
        private ILifetimeScope _documentLifetimeScope;
        /// <summary>
        /// Lifetime of the weak ActiveDocumentChanged handler; disposing it in OnClosed ends the
        /// subscription.
        /// </summary>
        private readonly WeakSubscriptionLifetime _activeDocumentChangedSubscription;
        private readonly IDisposable _childFocusChangedSubscription;
        /// <summary>
        /// Save currently in flight; it is shared by overlapping SynchronisedSaveAsync calls and
        /// reset to null when awaited to completion.
        /// </summary>
        private Task<bool> _saveTask;
        /// <summary>
        /// True while SaveAsync runs; it keeps deactivation from starting another save.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// True while the close-time save runs, because the window is hidden then and its
        /// deactivation must not trigger a second save.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Set when the most recent save threw and cleared by the next successful save; OnClosing
        /// uses it to let a second close attempt go through.
        /// </summary>
        private bool _lastSaveFailed;
        /// <summary>
        /// Set when a file input in this window opens its picker, so the deactivation the picker
        /// causes does not trigger a save; activation resets it.
        /// </summary>
        private bool _filePickerOpen;

        public string HostBrandName => _cadEnvironment.HostBrandName;

        /// <summary>
        /// Generic instructions are shown only when the host is neither Rhino nor Revit.
        /// </summary>
        public bool DisplayGenericInstructions => !DisplayRevitInstructions && !DisplayRhinoInstructions;

        public bool DisplayRhinoInstructions => _cadEnvironment.HostCad == HostCad.Rhino;

        public bool DisplayRevitInstructions => _cadEnvironment.HostCad == HostCad.Revit;

        static MaterialEditorWindow()
        {
            // A class handler sees every InputFilepath's SelectFileEvent, so the window that owns
            // the control is looked up through the logical tree. handledEventsToo ensures the flag
            // is set even when the control has already handled the event.
            InputFilepath.SelectFileEvent.AddClassHandler<InputFilepath>((sender, e) =>
            {
                var materialEditorWindow = sender.FindLogicalAncestorOfType<MaterialEditorWindow>();
                if (materialEditorWindow != null)
                {
                    materialEditorWindow._filePickerOpen = true;
                };
            }, handledEventsToo: true);
        }

        /// <remarks>Do not use this constructor directly. This is required only for XAML designer.</remarks>
        [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", error: true)]
        public MaterialEditorWindow()
            : base(AvaloniaContext.Current.Resolve<WindowStateStore>())
        {
            // Each dependency is resolved from the shared Avalonia context because this
            // parameterless constructor cannot receive them by injection.
            AvaloniaContext.Current.Resolve(out _lifetimeScope);
            var documents = AvaloniaContext.Current.Resolve<Eltador.Cad.Documents.ICadDocuments>();
            AvaloniaContext.Current.Resolve(out _settingsDataProvider);
            AvaloniaContext.Current.Resolve(out _shutdownManager);
            AvaloniaContext.Current.Resolve(out _tryGetRenderingSession);
            AvaloniaContext.Current.Resolve(out _windowLicense);
            AvaloniaContext.Current.Resolve(out _logger);
            AvaloniaContext.Current.Resolve(out _cadEnvironment);
            AvaloniaContext.Current.Resolve(out _replaceExistingMaterialWindowFactory);
            AvaloniaContext.Current.Resolve(out _materialTextureOverwriteConfirmationDialogFactory);
            AvaloniaContext.Current.Resolve(out _texturePathWindowFactory);
            // ResolveOptional leaves the library factory null when nothing is registered for it.
            AvaloniaContext.Current.ResolveOptional(ref _materialLibraryWindowFactory);
            AvaloniaContext.Current.Resolve(out _recentlyImportedMaterialCache);
            AvaloniaContext.Current.Resolve(out _selectedMaterialCache);
            AvaloniaContext.Current.Resolve(out _aiMaterialGeneratorWindowFactory);
            // The components must exist before the status bar handler and RefreshViewModel touch
            // named controls and DataContext.
            InitializeComponent();

            //keyboard focus in parent window is removed when focus is passed to child window -> remove status bar on any child focus changed
            _childFocusChangedSubscription = InputElement.GotFocusEvent.AddClassHandler<InputElement>(OnChildFocusChanged);

            // The view model is built for the document that is active now, before any change
            // events arrive.
            RefreshViewModel(documents.ActiveDocument);
            // The handler is wrapped weakly so the document service does not keep a closed window
            // alive; the lambda gives the wrapper a way to detach itself.
            documents.ActiveDocumentChanged += WeakEventHandler
                .Build<ActiveDocumentChangedEventArgs>(
                    OnActiveDocumentChanged,
                    _activeDocumentChangedSubscription = new WeakSubscriptionLifetime(),
                    h => documents.ActiveDocumentChanged -= h);
        }

        /// <summary>
        /// Driven by an environment flag: the AI generated materials section is shown unless that
        /// flag disables generative AI.
        /// </summary>
        public bool DisplayCosmosAIGeneratedMaterials => !EnvironmentVariables.ChaosDisableGenAi;

        /// <summary>
        /// Registered on the InputElement class, so it runs when any input element receives focus,
        /// including elements in child windows. Its effect is to remove the success message and its
        /// style from the status bar.
        /// </summary>
        private void OnChildFocusChanged(InputElement element, GotFocusEventArgs eventArgs)
        {
            StatusBar.Classes.Clear();
            StatusBar.Content = null;
        }

        /// <summary>
        /// Refreshes the view model and data context based on the provided <paramref name="document"/> as well as
        /// disposing any previous data context associated with a different document.
        /// </summary>
        private void RefreshViewModel([CanBeNull] ICadDocument document)
        {
            // Clearing DataContext first runs OnPropertyChanged, which detaches SaveFailed from
            // the old model before its scope is disposed.
            DataContext = null;
            _documentLifetimeScope?.Dispose();
            if (document != null)
            {
                // The document is passed as the scope tag; code that needs the current document
                // later reads _documentLifetimeScope.Tag.
                _documentLifetimeScope = _lifetimeScope.BeginLifetimeScope(document, builder =>
                {
                    builder.RegisterInstance<ICadDocument>(document);
                    // A MaterialImporter is added only when the parent scope has no
                    // IMaterialImporter, so an importer registered higher up takes precedence.
                    if (!_lifetimeScope.IsRegistered<IMaterialImporter>())
                    {
                        builder.RegisterType<MaterialImporter>().As<IMaterialImporter>().SingleInstance();
                    }
                    builder.RegisterType<MaterialEntryProvider>().As<IMaterialEntryProvider>().SingleInstance();
                });
                // Setting DataContext triggers OnPropertyChanged, which hooks SaveFailed and shows
                // the loading overlay.
                DataContext = _documentLifetimeScope.Resolve<MaterialEditorWindowViewModel>();
            }
            else
            {
                // When no document is active the window keeps no view model and shows only the
                // plain editor title.
                Title = Localization.MaterialEditor.Title;
            }
            // Command availability depends on ViewModel, so every CanExecute handler is asked to
            // re-evaluate once the view model has changed.
            RoutedCommand.InvalidateRequerySuggested();
        }

        private void OnActiveDocumentChanged(object sender, ActiveDocumentChangedEventArgs e)
        {
            // The event can arrive on a thread other than the UI thread, so the rebuild is posted
            // to the UI dispatcher.
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                RefreshViewModel(e.ActiveDocument);
            });
        }

        public void SetInitiallySelectedMaterial(ICadMaterial material)
        {
            if (material != null)
            {
                // Stores the selection under the current scope's document; if no document is
                // active, the key passed is null.
                _selectedMaterialCache.SetSelectedMaterial(
                    _documentLifetimeScope?.Tag as ICadDocument,
                    new MaterialEntry(new MaterialEntryId(material)));
            }
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                // Fading is turned off while the loading overlay is shown and turned back on by
                // HandleLoadResultAsync after a successful load.
                FadeInModalOperation = false;
                this.ClearModalOperation();
                if (e.OldValue is MaterialEditorWindowViewModel previous)
                {
                    previous.MaterialEditorModel.SaveFailed -= MaterialEditorModel_SaveFailed;
                }
                if (ViewModel != null)
                {
                    ViewModel.MaterialEditorModel.SaveFailed += MaterialEditorModel_SaveFailed;
                    // While the list loads, an indeterminate progress overlay blocks the window.
                    this.SetModalOperation(new ModalOperation(Localization.Miscellaneous.Generic_Loading_Name, new ProgressBar
                    {
                        IsIndeterminate = true
                    }));

                    // The continuation is scheduled on the UI synchronization context so that
                    // HandleLoadResultAsync can change UI state directly.
                    ViewModel.MaterialListModel.LoadTask
                        .ContinueWith(HandleLoadResultAsync, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        private async Task HandleLoadResultAsync(Task task)
        {
            // A failed load cannot be worked around: the user sees the error with the document
            // name and the window closes. The overlay is left in place because the window is
            // closing.
            if (task.IsFaulted)
            {
                string errorMessage = string.Format(Localization.MaterialEditor.Loading_Error_Text,
                    (_documentLifetimeScope?.Tag as ICadDocument)?.Name);
                await MessageBox.ShowAsync(this, Title, errorMessage,
                    builder => builder.WithOkButton(),
                    MessageBox.ErrorIcon);
                Close();
                return;
            }

            this.ClearModalOperation();
            FadeInModalOperation = true;
        }

        private MaterialEditorWindowViewModel ViewModel => DataContext as MaterialEditorWindowViewModel;
        /// <summary>
        /// No save is attempted while the host is shutting down, even when there are unsaved edits.
        /// </summary>
        private bool ShouldSaveChanges => ViewModel?.MaterialEditorModel.HasUnsavedChanges == true && !_shutdownManager.IsShutdownRequested;
        

        private void MaterialEditorWindow_OnActivated(Object sender, EventArgs e)
        {
            _filePickerOpen = false;
        }

        private void MaterialEditorWindow_OnDeactivated(Object sender, EventArgs e)
        {
            // Deactivation saves automatically, except while a save or close-time save is already
            // running, or when the deactivation was caused by this window's own file picker.
            if (!_saving && !_closing && !_filePickerOpen)
            {
                if (ShouldSaveChanges)
                {
                    // The save is fire-and-forget here; any failure is handled and reported inside
                    // SaveAsync.
                    _ = SynchronisedSaveAsync();
                }
            }
        }

        protected override void OnClosing(WindowClosingEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel)
            {
                if (ShouldSaveChanges)
                {
                    // A programmatic close with unsaved edits skips the save-on-close path and
                    // lets the close proceed.
                    if (e.IsProgrammatic)
                    {
                        return;
                    }
                    // Not awaited: the close is cancelled synchronously first, and the local
                    // function closes the window again once the save has finished.
                    SaveAndFallbackToRenderAsync();
                }
            }

            async Task SaveAndFallbackToRenderAsync()
            {
                // Runs before the first await, so the cancellation reaches the caller before
                // OnClosing returns.
                e.Cancel = true;
                _closing = true;
                try
                {
                    // The window is hidden while saving; if the save fails, SaveAsync shows it
                    // again to display the error.
                    Hide();
                    var previousSaveFailed = _lastSaveFailed;
                    var savingResult = await SynchronisedSaveAsync();
                    // Example: on the first close the save fails, previousSaveFailed is false and
                    // the result is false, so the window stays open. On the next close
                    // previousSaveFailed is true, so the window closes even if the save fails
                    // again.
                    var closeWindow = savingResult || previousSaveFailed;
                    if (closeWindow)
                    {
                        // Close re-enters OnClosing; _closing is still true at that point.
                        Close();
                        if (_lastSaveFailed)
                        {
                            // When the final save failed, the current viewport is exported through
                            // the rendering session, if there is one, as a fallback.
                            _tryGetRenderingSession()?.ExportViewportAsync();
                        }
                    }
                }
                finally
                {
                    _closing = false;
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaching first prevents a late document change from rebuilding a view model for a
            // closed window.
            _activeDocumentChangedSubscription.Dispose();
            _childFocusChangedSubscription.Dispose();
            // Clearing DataContext detaches SaveFailed through OnPropertyChanged before the scope
            // that owns the model is disposed.
            DataContext = null;
            _documentLifetimeScope?.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Save immediately if no save is in progress or satisfies recently occurring save (if pending save).
        /// </summary>
        /// <returns>Returns true when material save was successful</returns>
        private async Task<bool> SynchronisedSaveAsync()
        {
            // When a save is already running, the caller waits on that same task instead of
            // starting a new one, so overlapping callers all receive its result.
            _saveTask ??= SaveAsync();
            var result = await _saveTask;
            // Reset after completion, so the next call starts a fresh save that includes any edits
            // made in the meantime.
            _saveTask = null;
            return result;
        }

        /// <summary>
        /// Save material
        /// </summary>
        /// <returns>Returns true when material save was successful</returns>
        private async Task<bool> SaveAsync()
        {
            // Without a view model there is nothing to save, and the result counts as a failed
            // save.
            if (ViewModel == null)
            {
                return false;
            }

            _saving = true;
            try
            {
                await ViewModel.SaveAsync();
                _lastSaveFailed = false;
                return true;
            }
            catch
            {
                //According to requirements, we will force the user to keep the window open if errors occur until they acknowledge the situation.
                if (!_lastSaveFailed)
                {
                    _lastSaveFailed = true;
                    Show();
                    await MessageBox.ShowAsync(this,
                        Localization.MaterialEditor.Save_Failed_Title,
                        Localization.MaterialEditor.Save_Failed_Body,
                        builder => builder.WithOkButton());
                }
                return false;
            }
            finally
            {
                _saving = false;
            }
        }

        /// <summary>The edits of a material left in the list could not be written: told as a failed save.</summary>
        private async void MaterialEditorModel_SaveFailed(object sender, Exception exception)
        {
            // This handler does not change _lastSaveFailed, so these failures do not affect the
            // close-on-second-attempt logic in OnClosing.
            _logger.LogException(exception);
            await MessageBox.ShowAsync(this,
                Localization.MaterialEditor.Save_Failed_Title,
                Localization.MaterialEditor.Save_Failed_Body,
                builder => builder.WithOkButton());
        }

        private void ExportMaterial_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export needs a loaded view model.
            e.CanExecute = ViewModel != null;
        }

        private async void ExportMaterial_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is used as the material name; invalid file name characters are
            // removed after the extension is added.
            string suggestedFilename = FilenameSanitizer.RemoveInvalidFilenameChars((string)e.Parameter + ".matpkg");
            var storageProvider = TopLevel.GetTopLevel(this).StorageProvider;

            var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions()
            {
                Title = Localization.MaterialEditor.ContextMenu_ExportButton_Text,
                FileTypeChoices = MaterialPackageFileFilter.GetFilePickerTypesList(Localization.MaterialEditor.ContextMenu_FileType),
                SuggestedFileName = suggestedFilename,
                DefaultExtension = ".matpkg"
            });
            // A null file means the user cancelled the picker, and nothing is exported.
            if (file != null)
            {
                try
                {
                    await ViewModel.ExportMaterialAsync(file.TryGetLocalPath() !);
                }
                catch (Exception ex)
                {
                    await MessageBox.ShowAsync(this,
                        Localization.MaterialEditor.Material_ExportFailed_Title,
                        Localization.MaterialEditor.Material_ExportFailed_Body,
                        builder => builder.WithOkButton());
                    _logger.LogException(ex);
                }
            }
        }

        private void ImportMaterial_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Import is allowed only while the editor model permits material editing; without a
            // view model the result is null.
            e.CanExecute = ViewModel?.MaterialEditorModel.MaterialEditingEnabled;
        }

        /// <summary>
        /// Imports a matpkg file.
        /// </summary>
        private async void ImportMaterial_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Import stops when no texture folder is configured and the user dismisses the prompt
            // to set one.
            if (await CanceledTexturePathInitializationAsync())
            {
                return;
            }

            // The command parameter gives the texture target directory, which is passed on to the
            // import.
            string textureTargetDirectory = (string)e.Parameter;
            var storageProvider = TopLevel.GetTopLevel(this).StorageProvider;

            var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = Localization.MaterialEditor.ContextMenu_ImportButton_Text,
                FileTypeFilter = MaterialPackageFileFilter.GetFilePickerTypesList(Localization.MaterialEditor.ContextMenu_FileType),
                AllowMultiple = false
            });

            // Picker cancellation yields no files, so nothing is imported.
            if (files.Any())
            {
                try
                {
                    // Texture overwrite questions from the importer are answered synchronously
                    // through WrapTextureOverridePrompt.
                    await ViewModel.TryImportMaterialAsync(files[0].TryGetLocalPath()!, textureTargetDirectory, this.WrapTextureOverridePrompt);
                }
                catch (InactiveLicenseException)
                {
                    _windowLicense.ShowLicenseAcquiringWindow(this, Title);
                }
                catch (Exception ex)
                {
                    await MessageBox.ShowAsync(this,
                        Localization.MaterialEditor.Material_ImportFailed_Title,
                        Localization.MaterialEditor.Material_ImportFailed_Body,
                        builder => builder.WithOkButton());
                    _logger.LogException(ex);
                }
            }
        }

        private async Task<bool> CanceledTexturePathInitializationAsync()
        {
            // Returns true only when no texture path is configured and the prompt is dismissed.
            // An already configured path always lets the import go ahead.
            var result = string.IsNullOrEmpty(_settingsDataProvider.CurrentSettingsData.GetValue<Setting.ImportedTexturesPath, string>());
            if(result)
            {
                // The prompt returns true when a path was set, so the import is cancelled only
                // when it returns false.
                result = !await _texturePathWindowFactory().PromptForInitialTexturePathAsync(this);
            }
            return result;
        }

        private void BatchImport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel != null;
        }

        /// <summary>
        /// Imports multiple matpkg files at the same time.
        /// </summary>
        private async void BatchImport_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (await CanceledTexturePathInitializationAsync())
            {
                return;
            }
            var storageProvider = TopLevel.GetTopLevel(this).StorageProvider;
            var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                FileTypeFilter = MaterialPackageFileFilter.GetFilePickerTypesList(Localization.MaterialEditor.ContextMenu_FileType),
                AllowMultiple = true
            });

            if(files.Any())
            {
                // The progress maximum is the number of chosen files, and the bar advances by one
                // for each successful import.
                var progressBar = new ProgressBar()
                {
                    Maximum = files.Count,
                    Width = 300
                };
                var recentlyImportedEntryIds = new List<MaterialEntryId>();
                // The modal overlay blocks the editor for the whole batch; the finally block
                // removes it.
                this.SetModalOperation(new ModalOperation(Localization.Assets.Library_CustomAssets_BatchImport_Button, progressBar));
                try
                {
                    foreach (string pack in files.Select(s => s.TryGetLocalPath()!))
                    {
                        // Each material is named after its package file name without the
                        // extension, and that name is sanitized before it is checked for
                        // duplicates.
                        string materialName = Path.GetFileNameWithoutExtension(pack);
                        string sanitizedName = await ViewModel.SanitizeMaterialNameAsync(materialName);
                        MaterialNameValidationResult nameValidationResult = await ViewModel.ValidateMaterialNameAsync(sanitizedName);
                        // With exactly one existing match, the user chooses: cancel the batch,
                        // overwrite under the same name, or keep the existing material and import
                        // under a unique name.
                        if (nameValidationResult.NumberOfNameDuplicates == 1)
                        {
                            ReplaceExistingMaterialWindow replaceWindow = _replaceExistingMaterialWindowFactory();
                            bool overwrite = await replaceWindow.ShowDialogAsync(sanitizedName, this);
                            if (!overwrite)
                            {
                                // Declining stops the whole batch. The finally block still caches
                                // the entries imported so far and removes the overlay; with three
                                // files and a refusal on the second, only the first is recorded.
                                return;
                            }
                            if (replaceWindow.KeepExistingMaterial)
                            {
                                sanitizedName = await this.GenerateUniqueMaterialNameAsync(sanitizedName);
                            }
                        }
                        else if (nameValidationResult.NumberOfNameDuplicates > 1)
                        {
                            sanitizedName = await this.GenerateUniqueMaterialNameAsync(sanitizedName);
                        }
                        var result = await ViewModel.TryImportMaterialAsync(pack, sanitizedName, this.WrapTextureOverridePrompt);
                        // An import that does not succeed ends the batch at that file; entries
                        // imported before it stay recorded.
                        if (!result.Succeeded)
                        {
                            return;
                        }
                        progressBar.Value += 1;
                        recentlyImportedEntryIds.Add(result.MaterialEntryId);
                    }
                }
                catch (InactiveLicenseException)
                {
                    _windowLicense.ShowLicenseAcquiringWindow(this, Title);
                }
                catch (Exception ex)
                {
                    await MessageBox.ShowAsync(this,
                        Localization.MaterialEditor.Material_ImportFailed_Title,
                        Localization.MaterialEditor.Material_ImportFailed_Body,
                        builder => builder.WithOkButton(),
                        MessageBox.ErrorIcon);
                    _logger.LogException(ex);
                }
                finally
                {
                    // Runs on every exit path, so partial batches are also recorded as recently
                    // imported.
                    _recentlyImportedMaterialCache.AddToCache(recentlyImportedEntryIds);
                    this.ClearModalOperation();
                }
            }
        }

        private void CanExecuteIf_MaterialLibraryAvailable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel != null && _materialLibraryWindowFactory != null;
        }

        private async void OpenMaterialLibrary_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passing null opens the library without a material to replace.
            await _materialLibraryWindowFactory(null).ShowDialog(this);
        }

        private async void ReplaceMaterial_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MaterialEntry material = (MaterialEntry)e.Parameter;
            // The library dialog receives the entry to replace. After the dialog closes, the entry
            // is selected again and the result saved through the shared save path.
            await _materialLibraryWindowFactory(material).ShowDialog(this);
            ViewModel.MaterialListModel.SelectEntry(material);
            await SynchronisedSaveAsync();
        }

        private async Task OpenAIMaterialGeneratorAsync(string? materialName = null, bool overwrite = false)
        {
            // The factory receives the requested name, which may be null. The handlers below are
            // local functions so they can capture window, materialName and overwrite.
            var window = _aiMaterialGeneratorWindowFactory.Invoke(materialName);
            window.Closed += MaterialGeneratorWindow_OnClosed;
            window.MaterialImportRequested += MaterialGeneratorWindow_OnMaterialImportRequested;
            window.MaterialImportFailed += MaterialGeneratorWindow_OnMaterialImportFailed;
            await window.ShowDialog(this);
            return;

            void MaterialGeneratorWindow_OnClosed(object sender, EventArgs eventArgs)
            {
                // Every subscription is removed when the generator window closes, so the window
                // does not keep this editor's handlers.
                window.Closed -= MaterialGeneratorWindow_OnClosed;
                window.MaterialImportRequested -= MaterialGeneratorWindow_OnMaterialImportRequested;
                window.MaterialImportFailed -= MaterialGeneratorWindow_OnMaterialImportFailed;
            }

            void MaterialGeneratorWindow_OnMaterialImportRequested(object sender, AIMaterialGeneratorEventArgs eventArgs)
            {
                // Raised by the generator window, so the work is posted to the UI dispatcher; the
                // generator window closes before the import begins.
                Dispatcher.UIThread.InvokeAsync(async () =>
                {
                    window.Close();
                    // With no name requested, the generated material's own name is sanitized and
                    // used.
                    if (string.IsNullOrEmpty(materialName))
                    {
                        materialName = await ViewModel.SanitizeMaterialNameAsync(eventArgs.Material.Name);
                    }

                    // Without overwrite, a name already in use is replaced by a unique one; with
                    // overwrite, the given name is used as is, even if it exists.
                    if (!overwrite)
                    {
                        var nameValidationResult = await ViewModel.ValidateMaterialNameAsync(materialName);
                        if (nameValidationResult.NameExists)
                        {
                            materialName = await this.GenerateUniqueMaterialNameAsync(materialName);
                        }
                    }
                    await ViewModel.MaterialEditorModel.ImportMaterialAsync(eventArgs.Material, materialName);
                    // The success message stays until any input element next gains focus, at which
                    // point OnChildFocusChanged removes it.
                    StatusBar.Classes.Add(SuccessStatus);
                    StatusBar.Content = Localization.MaterialEditor.AIMaterialGenerator_ImportSuccess_Text;
                });
            }

            void MaterialGeneratorWindow_OnMaterialImportFailed(object sender, EventArgs eventArgs)
            {
                Dispatcher.UIThread.InvokeAsync(async () =>
                {
                    window.Close();
                    await MessageBox.ShowAsync(
                        this,
                        Localization.MaterialEditor.AIMaterialGenerator_ImportError_Title,
                        Localization.MaterialEditor.AIMaterialGenerator_ImportError_Body,
                        builder => builder.WithOkButton(),
                        MessageBox.ErrorIcon);
                });
            }
        }

        private async void ConfigureTextureStoragePath_Click(object sender, RoutedEventArgs e)
        {
            await _texturePathWindowFactory().ShowDialog(this);
        }

        /// <summary>
        /// Blocks the caller until the dialog is answered while the UI keeps processing events; the
        /// returned bool is the user's overwrite decision for this texture file.
        /// </summary>
        private bool WrapTextureOverridePrompt(string filepath)
        {
            // The importer takes a bool-returning callback on the UI thread: a nested dispatcher
            // frame keeps the dialog running until it is answered.
            var dialog = _materialTextureOverwriteConfirmationDialogFactory().ShowDialogAsync(filepath, this);
            var frame = new DispatcherFrame();
            // ExecuteSynchronously ends the nested frame as soon as the dialog task completes, so
            // PushFrame returns straight away.
            dialog.ContinueWith(_ => frame.Continue = false, TaskContinuationOptions.ExecuteSynchronously);
            Dispatcher.UIThread.PushFrame(frame);
            // The task is already complete when the frame ends, so GetResult does not block here.
            return dialog.GetAwaiter().GetResult();
        }

        private Task<string> GenerateUniqueMaterialNameAsync(string originalName)
        {
            // NameHelper suggests candidate names and asks this predicate whether each is free;
            // "_" is passed as the separator argument.
            return NameHelper.GenerateUniqueNameAsync(originalName, async suggestedName =>
            {
                // The original name itself is always rejected, because this method is called only
                // when that name is already taken or should not be reused.
                var isAvailable = suggestedName != originalName;
                if (isAvailable)
                {
                    // Any other candidate is accepted only when the view model reports that no
                    // material has that name.
                    isAvailable = !(await ViewModel.ValidateMaterialNameAsync(suggestedName)).NameExists;
                }
                return isAvailable;
            }, "_");
        }
    }
}
