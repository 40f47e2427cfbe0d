/*
 * Provides the shared behaviour of the asset-library panels: keyboard shortcuts, deleting assets,
 * switching tools, turning drag selection on and off, and prompting to save or discard pending
 * scene and multi-asset placement changes. The constructor resolves the scene, view models and
 * services from the application context. It subscribes key, selection and drag handlers, each tied
 * to the current application-mode lifetime. Keys reach the panel through TryHandleInput and
 * through window and key-handler events, which keep the scene's drag-selection flag in step with
 * Shift and the Pointer tool. PromptForUnsavedChangesAsync awaits any earlier prompt through a
 * shared task, and when its prompt is not cancelled it discards scene changes and clears the
 * active tool.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Localization;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.SceneModel;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.RendererInput;

namespace Eltador.Views.RendererAssetLibrary
{
    using Assets = Eltador.Localization.Assets;

    /// <summary>
    /// Base class for <see cref="RendererAssetLibraryPanel"/> and <see cref="RendererDboLibraryPanel"/>.
    /// </summary>
    public abstract partial class AssetLibraryPanelBase : UserControl, IPromptSave, IKeyInput
    {
        protected AssetLibraryPanelBase()
        {
            // Starts as an already-completed false result so that the first call to
            // PromptForUnsavedChangesAsync has no earlier prompt to wait for.
            _savePromptCancelledTask = Task.FromResult(false);

            _scene = AvaloniaContext.Current.Resolve<EltadorScene>();
            _multiPlacementViewModel = AvaloniaContext.Current.Resolve<MultiAssetPlacementControlsViewModel>();
            _assetPlacementUiCommands = AvaloniaContext.Current.Resolve<AssetPlacementUiCommands>();
            _rendererActiveDocumentObserver = AvaloniaContext.Current.Resolve<IRendererActiveDocumentObserver>();
            _progressOverlay = AvaloniaContext.Current.Resolve<IRendererProgressOverlay>();
            _shutdownManager = AvaloniaContext.Current.Resolve<IShutdownManager>();
            _assetModificator = AvaloniaContext.Current.Resolve<IAssetModificator>();
            _keyInputHandler = AvaloniaContext.Current.Resolve<KeyInputHandler>();
            _keyboard = AvaloniaContext.Current.Resolve<IEltadorKeyboard>();
            _logger = AvaloniaContext.Current.Resolve<ILogger>();

            var appState = AvaloniaContext.Current.Resolve<IApplicationState>();
            // Every subscription below uses this lifetime together with a callback that removes
            // the handler, so each handler is tied to the current application mode.
            _applicationStateLifetime = appState.CurrentModeSubscriptionLifetime!;

            // KeyDown and KeyUp share one handler, because drag selection depends only on whether
            // Shift is currently held.
            _keyInputHandler.KeyDown += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyChanged, _applicationStateLifetime,
                h => _keyInputHandler.KeyDown -= h);
            _keyInputHandler.KeyUp += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyChanged, _applicationStateLifetime,
                h => _keyInputHandler.KeyUp -= h);

            // Changes to the selection refresh routed-command state, so Delete_CanExecute is
            // evaluated again.
            _scene.Assets.SelectedAssetsChanged += WeakEventHandler
                .Build<NotifyCollectionChangedEventArgs>(OnSelectedAssetsChanged!, _applicationStateLifetime,
                    h => _scene.Assets.SelectedAssetsChanged -= h);

            // Each drag selection gets its own observer, which decides on completion whether drag
            // selection stays enabled.
            _scene.DragSelectionStarted += WeakEventHandler.Build<DragSelectionEventArgs>(OnDragSelectStarted, _applicationStateLifetime,
                h => _scene.DragSelectionStarted -= h);

            // The tooltip and the invalid-surface handlers are created only on Windows; on other
            // systems the tooltip field stays unset and those handlers are never subscribed.
            if (OperatingSystem.IsWindows())
            {
                // The fixed width of 200 is also used later to centre the tooltip horizontally on
                // the pointer.
                _invalidSurfaceToolTip = new ToolTip
                {
                    Content = new TextBlock { Text = Assets.Placement_InvalidSurface_Tooltip },
                    Width = 200,
                    UseLayoutRounding = true,
                };

                SubscribeToInvalidSurfaceClickEvents();
            }
        }

        /// <summary>
        /// When the scene has no active tool, this yields the enum's default value rather than
        /// null.
        /// </summary>
        protected AssetInteractionTool ActiveTool => _scene.Assets.ActiveTool ?? default;

        protected TransformationCapabilities TransformationCapabilities => _assetModificator.AssetTransformationCapabilities;

        /// <summary>
        /// A save prompt is needed when the scene has pending asset changes that are not already
        /// being processed, or when multi-asset placement holds unsaved or pending brush
        /// distribution data.
        /// </summary>
        public virtual bool SavePromptRequired => _scene.Assets is { HasPendingChanges: true, IsProcessingPendingChanges: false }
                                                  || _multiPlacementViewModel.HasUnsavedDistributionData
                                                  || _multiPlacementViewModel.HasPendingBrushDistributionData;

        public async Task<DialogResult> PromptForUnsavedChangesAsync(bool cancellable)
        {
            // We keep panel alive as long as possible to properly release all
            // event handlers and avoid memory leaks.
            var keepAlive = _shutdownManager.BeginKeepAliveScope(
                nameof(AssetLibraryPanelBase) + "." + nameof(PromptForUnsavedChangesAsync));

            try
            {
                // Waits for the previous prompt's outcome, so prompts run one after another and
                // the previous cleanup continuation is attached before a new prompt starts.
                await _savePromptCancelledTask;

                var promptTask = PromptForUnsavedChangesInternalAsync(cancellable);

                // Wraps the prompt so that it yields true when the user cancelled or the prompt
                // threw, and false otherwise; because it never faults, later callers can always
                // await it.
                async Task<bool> showDiscardPromptWithoutCleanupOnSuccess()
                {
                    try
                    {
                        return (await promptTask) == DialogResult.Cancel;
                    }
                    catch (Exception)
                    {
                        return true;
                    }
                }

                // Published before awaiting, so a concurrent call waits on this prompt instead of
                // starting its own immediately.
                _savePromptCancelledTask = showDiscardPromptWithoutCleanupOnSuccess();

                // Runs only when the wrapper completes normally, which it always does; on a false
                // (not cancelled) result, the discard and tool reset are posted to the UI thread.
                _savePromptCancelledTask.ContinueWith(
                    t =>
                    {
                        if (t.Result is false)
                        {
                            // Only do cleanup on success to avoid scene errors in case discard prompt fails.
                            Dispatcher.UIThread.Post(() =>
                            {
                                _scene.Assets.DiscardChanges();
                                _scene.Assets.ActiveTool = null;
                            });
                        }
                    },
                    TaskContinuationOptions.OnlyOnRanToCompletion);

                // Awaiting the raw prompt rethrows any prompt exception to the caller; in that
                // case the field keeps the wrapper, which resolves to true.
                var dialogResult = await promptTask;
                // Resets the gate after a finished prompt, so the next call does not wait.
                _savePromptCancelledTask = Task.FromResult(false);

                return dialogResult;
            }
            finally
            {
                // Runs even when the prompt throws, so the keep-alive scope is always released.
                keepAlive?.Dispose();
            }
        }

        /// <returns>True when the key was handled.</returns>
        public bool TryHandleInput(PhysicalKey key)
        {
            // Each handled case returns true at once; async work is started without being awaited.
            switch (key)
            {
                case PhysicalKey.G:
                case PhysicalKey.R:
                case PhysicalKey.T:
                    // Maps T to Rotate, R to Transform and G to Scale. Returns true even when the
                    // tool later proves unsupported and nothing changes.
                    _ = HandleTransformShortcutAsync(
                        key switch
                        {
                            PhysicalKey.T => AssetInteractionTool.Rotate,
                            PhysicalKey.R => AssetInteractionTool.Transform,
                            PhysicalKey.G => AssetInteractionTool.Scale,
                            _ => throw new ArgumentOutOfRangeException(nameof(key)),
                        });
                    return true;

                case PhysicalKey.Delete:
                // With NumLock off, the keypad decimal key acts as Delete; with NumLock on, it
                // falls through and returns false.
                case PhysicalKey.NumPadDecimal when _keyInputHandler.IsNumLockOff():
                    DeleteSelectedAssets();
                    return true;

                case PhysicalKey.Escape:
                    // During multi-asset placement with unsaved data, Escape first asks whether to
                    // save or discard, and only cancels the current operation after that succeeds.
                    if (SavePromptRequired && ActiveTool == AssetInteractionTool.Move)
                    {
                        _ = PromptToSaveOrDiscardMultiAssetPlacementChangesAndCancel();
                        return true;
                    }

                    // Otherwise the result of the cancel attempt decides whether the key counts as
                    // handled.
                    return TryCancelCurrentOperation();
            }

            async Task HandleTransformShortcutAsync(AssetInteractionTool tool)
            {
                // Unsupported tools are ignored silently here, whereas EnableInteractionToolAsync
                // reports them with a message box.
                if (!IsInteractionToolSupported(tool))
                {
                    return;
                }

                // When the user cancels the unsaved-placement dialog, or confirming or discarding
                // fails, the tool is not switched.
                if (SavePromptRequired && !await TryHandleUnsavedMultiAssetPlacementAsync())
                {
                    return;
                }

                await EnableInteractionToolAsync(tool);
            }

            async Task PromptToSaveOrDiscardMultiAssetPlacementChangesAndCancel()
            {
                if (await TryHandleUnsavedMultiAssetPlacementAsync())
                {
                    // Runs only after unsaved placement data was confirmed or discarded, or when
                    // there was none to handle.
                    TryCancelCurrentOperation();
                }
            }

            return false;
        }

        /// <summary>
        /// Watches a single drag selection; only completion matters, and values and errors are
        /// ignored.
        /// </summary>
        private class DragSelectObserver(AssetLibraryPanelBase owner) : IObserver<IReadOnlyCollection<InteractiveSceneItem>>
        {
            private readonly AssetLibraryPanelBase _owner = owner;

            public void OnCompleted()
            {
                // While Shift is still held, drag selection stays enabled so another drag can
                // start at once.
                if (_owner._keyboard.IsShiftPressed)
                {
                    return;
                }

                var scene = _owner._scene;
                // Disables drag selection only if it is enabled and no drag is running at the
                // moment.
                if (scene is { IsDragSelectionEnabled: true, IsDragSelectionInProgress: false })
                {
                    scene.IsDragSelectionEnabled = false;
                }
            }

            public void OnError(Exception error)
            {
            }

            public void OnNext(IReadOnlyCollection<InteractiveSceneItem> value)
            {
            }
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);

            // Window handlers are attached when the panel first loads in a window; a later load in
            // the same window keeps them.
            var ownerWindow = EltadorWindow.GetWindow(this);
            // The reference check keeps handlers from piling up when the panel reloads in the same
            // window; moving to a different window attaches a new set of handlers.
            if (ownerWindow is not null && !ReferenceEquals(ownerWindow, _ownerWindow))
            {
                _ownerWindow = ownerWindow;
                ownerWindow.PointerMoved += WeakEventHandler.Build<PointerEventArgs>(Renderer_MouseMove, _applicationStateLifetime,
                    h => ownerWindow.PointerMoved -= h);

                ownerWindow.KeyUp += WeakEventHandler.Build<KeyEventArgs>(Window_KeyChanged, _applicationStateLifetime,
                    h => ownerWindow.KeyUp -= h);

                ownerWindow.KeyDown += WeakEventHandler.Build<KeyEventArgs>(Window_KeyChanged, _applicationStateLifetime,
                    h => ownerWindow.KeyDown -= h);
            }
        }

        /// <summary>
        /// Returns None when the caller may go on, Cancel to stop, or Discard when changes cannot
        /// be saved to the document.
        /// </summary>
        protected async Task<DialogResult> PromptToDiscardChangesForInaccessibleDocumentAsync(EltadorWindow owner, bool cancellable)
        {
            // Repeats while an active document exists but is not accessible; each OK re-checks
            // access, so the user can fix storage and try again.
            while (true)
            {
                var activeDocument = _rendererActiveDocumentObserver.Source;

                if (activeDocument is null || activeDocument.IsAccessible)
                {
                    break;
                }

                // In non-cancellable mode, the cancel button is labelled Discard, so the user
                // still has a way out of the loop.
                var result = await MessageBox.ShowAsync(owner, Assets.Library_Title,
                    Miscellaneous.EmbeddedDataStorageError_Body + "\n\n" + activeDocument.Name,
                    footerBuilder: b => b.WithOkButton(null)
                        .WithCancelButton(!cancellable ? Miscellaneous.Generic_Discard_Button : null));

                if (result == DialogResult.Cancel)
                {
                    // A cancel press means Cancel only when the caller allows it; otherwise it is
                    // taken as Discard.
                    return cancellable ? DialogResult.Cancel : DialogResult.Discard;
                }
            }

            // Also reached when the document closes while the access loop is running; changes then
            // have nowhere to go and are discarded.
            if (_rendererActiveDocumentObserver.Source is null)
            {
                await MessageBox.ShowAsync(owner, Assets.Library_Title,
                    Miscellaneous.Error_SaveChanges_DocumentClosed_Body,
                    footerBuilder: b => b.WithOkButton(null));

                return DialogResult.Discard;
            }

            return DialogResult.None;
        }

        protected async Task<DialogResult> PromptToSaveOnExitAsync(EltadorWindow owner, bool cancellable)
        {
            // Offers Save, Discard and, only when cancellable, Cancel. Save yields
            // DialogResult.Yes.
            var saveChanges = await MessageBox.ShowAsync(owner, Assets.Placement_ConfirmLeaveMode_Title,
                Assets.Placement_ConfirmLeaveMode_Body,
                footerBuilder: b => b.WithSaveButton(Assets.Placement_ConfirmLeaveMode_Apply)
                    .WithDiscardButton()
                    .WithCancelButton(null, bb => bb.OnCondition(cancellable)));

            if (saveChanges == DialogResult.Cancel)
            {
                return DialogResult.Cancel;
            }

            // Confirms the pending distribution on Yes and discards it otherwise. When
            // cancellable, the first failure returns Cancel; when not cancellable, the step is
            // retried until it succeeds.
            while (!await (saveChanges == DialogResult.Yes ? ConfirmPendingAssetDistributionAsync() : DiscardPendingAssetDistributionAsync()))
            {
                if (cancellable)
                {
                    return DialogResult.Cancel;
                }
            }

            switch (saveChanges)
            {
                case DialogResult.Yes:
                    // Save failures end in Cancel when the caller may cancel or the save was
                    // cancelled; any other exception is swallowed and Yes is returned.
                    try
                    {
                        await SaveChangesAsync();
                    }
                    catch (Exception ex)
                    {
                        if (cancellable || ex is OperationCanceledException)
                        {
                            _logger.LogException(ex, "Saving Asset Placement changes failed. Cancelling...", LogLevel.Information);
                            return DialogResult.Cancel;
                        }
                    }
                    break;

                case DialogResult.Discard:
                    // The distribution is already dealt with above; this discards the remaining
                    // scene asset changes, if any.
                    if (_scene.Assets.HasPendingChanges)
                    {
                        _scene.Assets.DiscardChanges();
                    }

                    break;
            }

            return saveChanges;

            async Task SaveChangesAsync()
            {
                // Shows an error after each failed save. It rethrows when cancellable or
                // cancelled, and otherwise retries, so a non-cancellable exit keeps trying until
                // the save succeeds.
                while (true)
                {
                    try
                    {
                        await _assetPlacementUiCommands.SaveAsync(owner);
                        return;
                    }
                    catch (Exception ex)
                    {
                        await MessageBox.ShowAsync(owner, Assets.Placement_Apply_Button,
                            Assets.Placement_ApplyingChangesFailed_Body,
                            footerBuilder: b => b.WithOkButton());

                        if (cancellable || ex is OperationCanceledException)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        protected async Task<bool> TryHandleUnsavedMultiAssetPlacementAsync()
        {
            // Returns true straight away unless the Move tool is active and there is something to
            // save. A null view model makes the null-conditional yield null, which matches the
            // pattern, so the dialog is still shown.
            if (_scene.Assets.ActiveTool != AssetInteractionTool.Move || (_multiPlacementViewModel?.HasUnsavedDistributionData
                    is not (true or null) && !_multiPlacementViewModel.HasPendingBrushDistributionData))
            {
                return true;
            }

            // The dialog result is tri-state: true confirms, false discards, and null means the
            // user cancelled.
            var save = await RendererAssetLibraryDialogs.ShowSaveChangesBeforeLeaveConfirmationDialogAsync(
                EltadorWindow.GetWindow(this),
                Assets.Placement_ConfirmLeaveMultiAssetPlacement_Title,
                Assets.Placement_ConfirmLeaveMultiAssetPlacement_Body,
                Miscellaneous.Generic_ConfirmLeave_Confirm);

            if (save is true)
            {
                return await ConfirmPendingAssetDistributionAsync();
            }

            if (save is false)
            {
                return await DiscardPendingAssetDistributionAsync();
            }

            // Cancel operation.
            return false;
        }

        /// <summary>
        /// Ensures that the asset distribution is confirmed if pending.
        /// </summary>
        /// <returns>
        /// <c>true</c> if asset placement is confirmed successfully, or there was nothing to confirm.
        /// <c>false</c> if the confirmation operation failed.
        /// </returns>
        protected async Task<bool> ConfirmPendingAssetDistributionAsync()
        {
            // Nothing is pending when the view model reports neither unsaved nor pending brush
            // data; confirmation then counts as successful.
            if (_multiPlacementViewModel != null &&
                (!_multiPlacementViewModel.HasUnsavedDistributionData && !_multiPlacementViewModel.HasPendingBrushDistributionData))
            {
                return true;
            }

            // First waits for any distribution generation still running, with a cancellable
            // progress overlay; a cancel there aborts the confirmation.
            using (CancellationTokenSource cts = new CancellationTokenSource())
            {
                // This call completes before the token is checked, so the check sees whether the
                // user cancelled during the wait.
                EltadorApp.RunDispatcherUntilTaskCompletes(DisplayAssetGenerationProgressAsync(cts));

                if (cts.IsCancellationRequested)
                {
                    return false;
                }
            }

            // Only a faulted confirmation task counts as failure; any other outcome returns true.
            var confirmationTask = _multiPlacementViewModel.ConfirmPlacementAsync();
            EltadorApp.RunDispatcherUntilTaskCompletes(confirmationTask);

            if (!confirmationTask.IsFaulted)
            {
                return true;
            }

            await MessageBox.ShowAsync(EltadorWindow.GetWindow(this),
                Assets.Placement_MultiAssetPlacement_Confirmation_Button,
                Assets.Placement_ApplyingChangesFailed_Body,
                footerBuilder: b => b.WithOkButton(),
                icon: MessageBox.ErrorIcon);
            return false;
        }

        /// <summary>
        /// Ensures that the asset distribution is discarded if pending.
        /// </summary>
        /// <returns>
        /// <c>true</c> if asset placement is discarded successfully, or there was nothing to Discarded.
        /// <c>false</c> if the Discard operation failed.
        /// </returns>
        protected async Task<bool> DiscardPendingAssetDistributionAsync()
        {
            // Uses the same nothing-pending test as ConfirmPendingAssetDistributionAsync.
            if (_multiPlacementViewModel != null &&
                !_multiPlacementViewModel.HasUnsavedDistributionData && !_multiPlacementViewModel.HasPendingBrushDistributionData)
            {
                return true;
            }

            // As with confirmation, only a faulted task leads to the error message and a false
            // result.
            var discardTask = _multiPlacementViewModel.DiscardPlacementAsync();
            EltadorApp.RunDispatcherUntilTaskCompletes(discardTask);

            if (!discardTask.IsFaulted)
            {
                return true;
            }

            await MessageBox.ShowAsync(EltadorWindow.GetWindow(this),
                Assets.Placement_MultiAssetPlacement_DiscardPrompt_Button,
                Assets.Placement_ApplyingChangesFailed_Body,
                footerBuilder: b => b.WithOkButton(),
                icon: MessageBox.ErrorIcon);
            return false;
        }

        protected void DeleteSelectedAssets()
        {
            var selectedAssets = _scene.Assets.SelectedAssets;
            // Both a missing selection and an empty one do nothing.
            if (selectedAssets is null or { Count: 0 })
            {
                return;
            }

            try
            {
                // Deletion errors are not rethrown. They are shown to the user when the panel is
                // in a window, and dropped otherwise.
                _scene.Assets.InteractiveAssetDelete(selectedAssets);
            }
            catch (Exception ex)
            {
                var window = EltadorWindow.GetWindow(this);

                if (window != null)
                {
                    // The message box is started without being awaited, so this method stays
                    // synchronous.
                    _ = MessageBox.ShowAsync(window, Assets.Edit_DeleteAsset, ex.Message,
                        footerBuilder: builder => builder.WithOkButton(),
                        icon: MessageBox.ErrorIcon);
                }
            }
        }

        protected bool IsInteractionToolSupported(AssetInteractionTool tool)
        {
            // Scale needs uniform-scaling support and Transform needs arbitrary-matrix support;
            // every other tool is treated as supported.
            return tool switch
            {
                AssetInteractionTool.Scale => TransformationCapabilities.UniformScaling,
                AssetInteractionTool.Transform => TransformationCapabilities.ArbitraryMatrix,
                _ => true,
            };
        }

        protected async Task EnableInteractionToolAsync(AssetInteractionTool tool)
        {
            try
            {
                // Repeats the check that TryHandleInput makes, because this protected method can
                // also be called directly.
                if (!IsInteractionToolSupported(tool))
                {
                    // This should not happen, but just in case we need this check.
                    throw new NotSupportedException($"{tool} is not supported in this CAD.");
                }

                _scene.Assets.ActiveTool = tool;
            }
            catch (Exception ex)
            {
                // Failures are logged; a message box is shown only when the panel belongs to a
                // window.
                _logger.LogException(ex);

                var window = EltadorWindow.GetWindow(this);

                if (window != null)
                {
                    await MessageBox.ShowAsync(window, Assets.Library_Title, ex.Message,
                        footerBuilder: b => b.WithOkButton(),
                        icon: MessageBox.ErrorIcon);
                }
            }
        }

        /// <summary>
        /// Cancels interaction on things like placeholder, etc.
        /// </summary>
        /// <remarks>
        /// Override for custom behavior. Call the base method to also cancel transition within the panel.
        /// </remarks>
        /// <returns><c>true</c> if successfully cancelled the operation, <c>false</c> otherwise.</returns>
        protected virtual bool TryCancelCurrentOperation()
        {
            // Base behaviour: the result comes only from the placeholder-transform cancel.
            return TryCancelPlaceholderTransform();
        }

        /// <summary>
        /// Cancels the placeholder transform.
        /// </summary>
        /// <returns><c>true</c> if successfully cancelled the operation, <c>false</c> otherwise.</returns>
        protected bool TryCancelPlaceholderTransform()
        {
            // Returns true only when a placeholder transform was active and cancelling it did not
            // throw; a thrown error is logged and reported as false.
            if (_scene.Assets.IsPlaceholderTransformActive)
            {
                try
                {
                    _scene.Assets.CancelPlaceholderTransform();
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }
            }

            return false;
        }

        protected void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null selection makes the comparison false, so Delete stays disabled.
            e.CanExecute = _scene.Assets.SelectedAssets?.Count > 0;
        }

        protected void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteSelectedAssets();
        }

        private Task DisplayAssetGenerationProgressAsync(CancellationTokenSource cts)
        {
            // The view model supplies the generation task to this callback; the progress overlay
            // is shown until that task finishes.
            async Task DisplayAssetGenerationProgressAsyncCore(Task generateAssetDistributionTask)
            {
                // While the overlay is up, cancelling the token also discards the placement. The
                // registration is disposed when this method ends, so a later cancel does not
                // discard.
                using var ctsRegistration = cts.Token.Register(() => _multiPlacementViewModel.DiscardPlacementAsync());

                var progressInfo = new ProgressInfo();
                progressInfo.SetIndeterminate(Miscellaneous.Generic_ConfirmLeave_Confirm);
                progressInfo.SetCancellationTokenSource(cts);

                _progressOverlay.ShowProgress(progressInfo);

                // WhenAny on a single task finishes when that task ends and does not rethrow its
                // exception, so the overlay always completes.
                await Task.WhenAny(generateAssetDistributionTask);

                progressInfo.Complete();
            }

            return _multiPlacementViewModel.ExecuteIfDistributionGenerationIsOngoingAsync(DisplayAssetGenerationProgressAsyncCore);
        }

        private void KeyInputHandler_OnKeyChanged(object? sender, KeyInputEventArgs e)
        {
            // Only Shift changes matter. Drag selection needs the Pointer tool and either Shift
            // held or a drag already running, so releasing Shift mid-drag keeps it on.
            if (e.Key is PhysicalKey.ShiftLeft or PhysicalKey.ShiftRight)
            {
                _scene.IsDragSelectionEnabled = _scene.Assets.ActiveTool == AssetInteractionTool.Pointer &&
                                                (_scene.IsDragSelectionInProgress || _keyboard.IsShiftPressed);
            }
        }

        private void Renderer_MouseMove(object? sender, PointerEventArgs e)
        {
            // The pointer event's modifiers are captured in the closure and applied on the UI
            // thread.
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                // Holding Ctrl turns on rotation snapping with the panel's snapping step; without
                // Ctrl the value is reset to 0.
                _scene.PlaceholderRotationSnappingDegrees =
                    e.KeyModifiers.HasFlag(KeyModifiers.Control) ? RotationSnappingDegrees : 0;

                // Uses the same rule as the key handlers, but reads Shift from the pointer event's
                // modifiers.
                _scene.IsDragSelectionEnabled = _scene.Assets.ActiveTool == AssetInteractionTool.Pointer &&
                                                (_scene.IsDragSelectionInProgress || e.KeyModifiers.HasFlag(KeyModifiers.Shift));
            });
        }

        private void Window_KeyChanged(object? sender, KeyEventArgs e)
        {
            if (e.Key is Key.LeftShift or Key.RightShift)
            {
                // Shift state comes from the event's modifiers rather than from the keyboard
                // service used elsewhere.
                var shiftPressed = e.KeyModifiers.HasFlag(KeyModifiers.Shift);
                _scene.IsDragSelectionEnabled = _scene.Assets.ActiveTool == AssetInteractionTool.Pointer &&
                                                (_scene.IsDragSelectionInProgress || shiftPressed);
            }
        }

        private void OnSelectedAssetsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Makes routed commands query their CanExecute state again, so Delete follows the
            // selection.
            RoutedCommand.InvalidateRequerySuggested();
        }

        private void OnDragSelectStarted(object? sender, DragSelectionEventArgs e)
        {
            e.Subscribe(new DragSelectObserver(this));
        }

        [SupportedOSPlatform("windows")]
        private void SubscribeToInvalidSurfaceClickEvents()
        {
            // Both handlers are tied to the mode lifetime, like the other scene subscriptions.
            _scene.InvalidSurfaceClick += WeakEventHandler.Build<EventArgs>(OnInvalidSurfaceClick, _applicationStateLifetime,
                h => _scene.InvalidSurfaceClick -= h);

            _scene.MouseMoveAfterInvalidSurfaceClick += WeakEventHandler.Build<EventArgs>(OnMouseMoveAfterInvalidSurfaceClick, _applicationStateLifetime,
                h => _scene.MouseMoveAfterInvalidSurfaceClick -= h);
        }

        [SupportedOSPlatform("windows")]
        private void OnInvalidSurfaceClick(object? sender, EventArgs e)
        {
            // The event may arrive off the UI thread, so the handler re-posts itself there before
            // touching controls.
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.Post(() => OnInvalidSurfaceClick(sender, e));
                return;
            }

            // Without a window-based top level there is no mouse screen position to read, so no
            // tooltip is shown.
            if(TopLevel.GetTopLevel(this) is not WindowBase topLevel)
            {
                return;
            }

            // A new click restarts the cycle: the old timer is stopped and both close conditions
            // are reset.
            _invalidSurfaceToolTipTimer?.Stop();
            _invalidSurfaceToolTipMinTimeElapsed = false;
            _mouseMovedAfterInvalidSurfaceClick = false;

            var uiPosition = this.PointToClient(topLevel.GetMouseScreenPosition());

            ToolTip.SetTip(this, _invalidSurfaceToolTip);
            ToolTip.SetPlacement(this, PlacementMode.TopEdgeAlignedLeft);
            // Centres the tooltip on the pointer; for example, a pointer at X = 300 with width 200
            // gives an offset of 300 − 100 = 200.
            ToolTip.SetHorizontalOffset(this, uiPosition.X - (_invalidSurfaceToolTip.Width / 2));
            // Places the tooltip below the pointer by its measured height plus a 10-pixel gap.
            ToolTip.SetVerticalOffset(this, uiPosition.Y + _invalidSurfaceToolTip.DesiredSize.Height + 10);
            ToolTip.SetIsOpen(this, true);

            // Four seconds is the minimum time the tooltip stays visible.
            _invalidSurfaceToolTipTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(4),
            };

            // When the time is up, the tooltip closes at once if the mouse has already moved;
            // otherwise it stays until the next mouse-move event.
            _invalidSurfaceToolTipTimer.Tick += (_, _) =>
            {
                _invalidSurfaceToolTipMinTimeElapsed = true;
                // Stops the timer so that it fires only once.
                _invalidSurfaceToolTipTimer?.Stop();

                if (_mouseMovedAfterInvalidSurfaceClick)
                {
                    // Remove tooltip after the minimum time has elapsed and the mouse has moved.
                    ToolTip.SetIsOpen(this, false);
                    ToolTip.SetTip(this, null);
                }
            };

            _invalidSurfaceToolTipTimer.Start();
        }

        [SupportedOSPlatform("windows")]
        private void OnMouseMoveAfterInvalidSurfaceClick(object? sender, EventArgs e)
        {
            // The flag is always recorded, so a tick that comes later can close the tooltip.
            _mouseMovedAfterInvalidSurfaceClick = true;

            // Before the minimum time has passed, closing is left to the timer tick.
            if (!_invalidSurfaceToolTipMinTimeElapsed)
            {
                return;
            }

            // Remove tooltip after the minimum time has elapsed and the mouse has moved.
            Dispatcher.UIThread.Post(() =>
            {
                // Clearing the tip after closing detaches the tooltip, so it does not show again
                // on hover.
                ToolTip.SetIsOpen(this, false);
                ToolTip.SetTip(this, null);
            });
        }
    }
}
