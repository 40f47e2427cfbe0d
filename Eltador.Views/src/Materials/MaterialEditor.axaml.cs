/*
 * Hosts the material editor: it publishes two inherited attached properties that descendant
 * controls read, editability and material type, and keeps the material type in step with the view
 * model. Class handlers registered once in the static constructor catch select and clear events
 * from every InputFilepath and find the enclosing MaterialEditor. That editor opens a file picker,
 * validates the chosen file and loads it into the texture slot. While the texture loads, the
 * window shows a cancellable loading indicator. View model notifications are received through a
 * weak subscription that is replaced whenever DataContext changes.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Materials;
using Eltador.ExtensionMethods;
using Eltador.Localization;
using Eltador.ViewModels.Materials;
using Eltador.ViewModels.Materials.Textures;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using MaterialEditorTexts = Eltador.Localization.MaterialEditor;

namespace Eltador.Views.Materials
{
    public partial class MaterialEditor : UserControl
    {
        /// <summary>
        /// Registered with a default of true and with inheritance, so descendants stay editable
        /// unless an ancestor sets false.
        /// </summary>
        public static readonly AttachedProperty<bool> IsEditableProperty;

        /// <summary>
        /// Inherited by descendants, but only this control writes it, through the private setter,
        /// using the view model's active type.
        /// </summary>
        public static readonly AttachedProperty<MaterialType> MaterialTypeProperty;

        private readonly ITextureSlotFileValidator _textureSlotFileValidator;

        /// <summary>
        /// Owns the weak PropertyChanged subscription to the current view model; disposing it stops
        /// notifications from that view model.
        /// </summary>
        private WeakSubscriptionLifetime _vmLifetime;

        public RelayCommand EditTextureSlotCommand { get; }

        /// <summary>
        /// Null whenever DataContext is not a MaterialEditorViewModelBase, so callers must check
        /// it.
        /// </summary>
        private MaterialEditorViewModelBase ViewModel => DataContext as MaterialEditorViewModelBase;

        public static bool GetIsEditable(AvaloniaObject obj)
        {
            return obj.GetValue(IsEditableProperty);
        }

        public static void SetIsEditable(AvaloniaObject obj, bool value)
        {
            obj.SetValue(IsEditableProperty, value);
        }

        public static MaterialType GetMaterialType(AvaloniaObject obj)
        {
            return obj.GetValue(MaterialTypeProperty);
        }

        private static void SetMaterialType(AvaloniaObject obj, MaterialType value)
        {
            obj.SetValue(MaterialTypeProperty, value);
        }

        /// <summary>
        /// The class handlers apply to every InputFilepath. They act only when its DataContext is a
        /// TextureSlotBase.
        /// </summary>
        static MaterialEditor()
        {
            IsEditableProperty = AvaloniaProperty.RegisterAttached<MaterialEditor, bool>("IsEditable", typeof(MaterialEditor), true, inherits: true);
            MaterialTypeProperty = AvaloniaProperty.RegisterAttached<MaterialEditor, MaterialType>("MaterialType", typeof(MaterialEditor), default, inherits: true);
            InputFilepath.SelectFileEvent.AddClassHandler<InputFilepath>(FilePath_SelectFile);
            InputFilepath.ClearFileEvent.AddClassHandler<InputFilepath>(FilePath_ClearFile);
        }

        public MaterialEditor()
        {
            AvaloniaContext.Current.Resolve(out _textureSlotFileValidator);
            InitializeComponent();
            EditTextureSlotCommand = new RelayCommand(EditTextureSlot, null);
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            // The old subscription is dropped before looking at the new context. If the new
            // context is not a view model, MaterialType keeps its last value.
            _vmLifetime?.Dispose();
            if (ViewModel != null)
            {
                // Seeds the attached property now, because PropertyChanged reports only later
                // changes.
                SetMaterialType(this, ViewModel.Type.ActiveValue);
                PropertyChangedWeakEventManager.AddHandler(ViewModel, ViewModel_PropertyChanged, _vmLifetime = new WeakSubscriptionLifetime());
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications raised off the UI thread are posted back to it and handled again
            // there, so the checks below always run on the UI thread.
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(() => ViewModel_PropertyChanged(sender, e));
                return;
            }

            // Ignores events queued by a view model that is no longer the DataContext.
            if (sender is not MaterialEditorViewModelBase viewModel || viewModel != ViewModel)
            {
                return;
            }

            // Only the change of UpdatingMaterial to false triggers a requery, so commands
            // re-evaluate CanExecute once an update has finished.
            if (e.PropertyName == nameof(MaterialEditorViewModelBase.UpdatingMaterial) && !viewModel.UpdatingMaterial)
            {
                RoutedCommand.InvalidateRequerySuggested(null);
                return;
            }

            if (e.PropertyName == nameof(MaterialEditorViewModelBase.Type))
            {
                SetMaterialType(this, viewModel.Type.ActiveValue);
            }
        }

        private void MaterialTypeCombobox_ContainerPrepared(object sender, ContainerPreparedEventArgs e)
        {
            // Each generated combo item gets an id handler that reads its MaterialTypeViewModel.
            ClickTracking.AddGenerateIdHandler_Once(e.Container, MaterialTypeComboboxItem_OnGenerateId);
        }

        private void MaterialTypeComboboxItem_OnGenerateId(object sender, GenerateIdEventArgs e)
        {
            var materialTypeViewModel = (MaterialTypeViewModel)((ComboBoxItem)sender).DataContext;
            // The id is the material type enum's name, not the displayed text.
            e.Id = materialTypeViewModel.Type.ToString();
        }

        private static void FilePath_ClearFile(InputFilepath sender, RoutedEventArgs e)
        {
            // Events from inputs not bound to a texture slot stay unhandled.
            if (sender.DataContext is TextureSlotBase textureSlot)
            {
                textureSlot.RemoveTexture();
                e.Handled = true;
                // Removing a texture can change command availability, so CanExecute is queried
                // again.
                RoutedCommand.InvalidateRequerySuggested(null);
            }
        }

        private static void FilePath_SelectFile(InputFilepath sender, RoutedEventArgs e)
        {
            if (sender.DataContext is TextureSlotBase textureSlot)
            {
                // The call is not awaited. If no MaterialEditor ancestor exists, nothing loads,
                // but the event is still marked handled.
                sender.FindLogicalAncestorOfType<MaterialEditor>()?.PromptTextureSourceSelectionAsync(textureSlot);
                e.Handled = true;
            }
        }

        private async Task PromptTextureSourceSelectionAsync(TextureSlotBase textureSlot)
        {
            string currentLocation = null;
            // Stays null when the slot has no file location, and then no start folder is
            // suggested.
            textureSlot.GetFileSystemLocationOfCurrentTexture(ref currentLocation);
            string filter = textureSlot.GetTextureSourceSelectionFilter();
            IStorageProvider storageProvider = TopLevel.GetTopLevel(this).StorageProvider;
            var options = new FilePickerOpenOptions
            {
                FileTypeFilter = filter.GetFilePickerTypesList(),
            };
            options.SuggestedStartLocation = string.IsNullOrEmpty(currentLocation)
                ? null
                : await storageProvider.TryGetFolderFromPathAsync(currentLocation);
            options.AllowMultiple = false;

            IReadOnlyList<IStorageFile> files = await storageProvider.OpenFilePickerAsync(options);
            // Cancelling the picker gives an empty list.
            if (files.Count == 0)
            {
                return;
            }

            string path = files[0].TryGetLocalPath();
            IFilenameValidationResult validationResult = _textureSlotFileValidator.Validate(path);
            // A result that is invalid but has status None is not rejected and goes on to loading.
            // Of the error statuses, only UnsupportedFileType shows a message; the rest return
            // silently.
            if (!validationResult.IsValid && validationResult.FileNameErrorStatus != FileNameErrorStatus.None)
            {
                if (validationResult.FileNameErrorStatus == FileNameErrorStatus.UnsupportedFileType)
                {
                    await ShowUnsupportedImageMessageAsync();
                }

                return;
            }

            try
            {
                // One token source is shared by the modal operation's cancel and by the window's
                // Closed event, so either one aborts the load.
                using (var cts = new CancellationTokenSource())
                {
                    EltadorWindow window = EltadorWindow.GetWindow(this);
                    // The handler is kept in a variable so the same delegate can be removed in
                    // finally.
                    EventHandler windowClosed = (sender, args) => OnLoadingWindowClosed(cts);
                    if (window != null)
                    {
                        window.Closed += windowClosed;
                        ModalOperation.SetModalOperation(window, new ModalOperation(Miscellaneous.Generic_Loading_Name, new ProgressBar { IsIndeterminate = true }, cts));
                    }

                    try
                    {
                        // WaitAsync ends the await on cancellation even if the slot's own task
                        // does not observe the token. The callback lets the slot show a prompt
                        // during loading. The resulting OperationCanceledException is swallowed.
                        await textureSlot.SetTextureInteractivelyAsync(path, () => HandleTextureLoadingPromptAsync(window, cts), cts.Token).WaitAsync(cts.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        // Unsubscribing here, before the token source is disposed, keeps a later
                        // window close from cancelling a disposed source.
                        if (window != null)
                        {
                            window.Closed -= windowClosed;
                            ModalOperation.ClearModalOperation(window, null);
                        }
                    }
                }
            }
            catch (NotSupportedException)
            {
                // A NotSupportedException thrown while loading gets the same message as a rejected
                // file type.
                await ShowUnsupportedImageMessageAsync();
            }

            // Reached after a successful, cancelled or unsupported load, but not after the early
            // returns above.
            RoutedCommand.InvalidateRequerySuggested(null);
        }

        private Task ShowUnsupportedImageMessageAsync()
        {
            return MessageBox.ShowAsync(
                EltadorWindow.GetWindow(this),
                MaterialEditorTexts.ImageFiles_Unsupported_Title,
                MaterialEditorTexts.Imagefiles_Unsupported_Body,
                footer => footer.WithOkButton());
        }

        private void SetTexture_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when its parameter is a texture slot.
            e.CanExecute = e.Parameter is TextureSlotBase;
        }

        private void SetTexture_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The call is not awaited; the file selection goes on asynchronously.
            PromptTextureSourceSelectionAsync((TextureSlotBase)e.Parameter);
        }

        private void BackToMaterialProperties_Click(object sender, RoutedEventArgs e)
        {
            // Returns the editor from a slot's detail view to the material properties view.
            ViewModel.MaterialPropertiesAreSelected = true;
        }

        private void EditTextureSlot(object parameter)
        {
            if (ViewModel == null || parameter == null)
            {
                return;
            }

            // The parameter can be the InputFilepath control bound to a slot, or the slot itself.
            // Any other type makes the cast below throw.
            if (parameter is InputFilepath tsInputFilePath && tsInputFilePath.DataContext is TextureSlotBase textureSlotBase)
            {
                ViewModel.SelectedTextureSlot = textureSlotBase;
            }
            else
            {
                ViewModel.SelectedTextureSlot = (TextureSlotBase)parameter;
            }

            // Switches away from the properties view only after the selected slot has been set.
            ViewModel.MaterialPropertiesAreSelected = false;
        }
    }
}
