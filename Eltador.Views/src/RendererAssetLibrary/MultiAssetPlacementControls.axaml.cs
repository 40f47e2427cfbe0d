/*
 * Runs the multi-asset placement panel: it resolves its view model and a global key input handler,
 * then turns keyboard, mouse and list input into view model changes, chiefly switching
 * AreaSelectionMethod between Brush and EraseStroke. Holding Shift while the brush is active
 * switches to erasing until release, and the eraser toggle pins erasing so the Shift handlers
 * stand aside. The view model's property changes feed back here to record which method to restore
 * when the eraser is switched off. Routed command CanExecute handlers gate confirm, regenerate,
 * discard and clear-all on view model state and on the last confirmation task.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.Utilities;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.RendererApi;
using Eltador.ViewModels;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.RendererInput;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;

namespace Eltador.Views.RendererAssetLibrary
{
    using Assets = Eltador.Localization.Assets;

    public partial class MultiAssetPlacementControls : UserControl
    {
        /// <summary>
        /// True when no confirmation has been started or the last one has finished, whether it
        /// completed, faulted or was canceled.
        /// </summary>
        private bool NoPendingConfirmation => _confirmationTask?.IsCompleted ?? true;

        public MultiAssetPlacementControls()
        {
            MultiAssetPlacementControlsViewModel placementControlsViewModel;
            // The view model and the key input handler both come from the application container,
            // not from the XAML.
            AvaloniaContext.Current.Resolve(out placementControlsViewModel);
            AvaloniaContext.Current.Resolve(out _keyInputHandler);

            // Set before InitializeComponent so the view model is in place before the markup's
            // controls are created.
            DataContext = ViewModel = placementControlsViewModel;
            InitializeComponent();

            MultiAssetsList.ContainerPrepared += MultiAssetsList_ContainerPrepared;
            MultiAssetsList.PointerWheelChanged += MultiAssetsList_OnPointerWheelChanged;

            // The weak subscriptions below are tied to this lifetime, and each one gets a callback
            // that removes its handler from the event it was added to.
            var settingsLifetime = AvaloniaContext.Current.Resolve<IApplicationState>().CurrentModeSubscriptionLifetime;

            _applicationStateLifetime = settingsLifetime;
            _keyInputHandler.KeyDown += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyChangedDown,
                settingsLifetime, h => _keyInputHandler.KeyDown -= h);

            _keyInputHandler.KeyUp += WeakEventHandler.Build<KeyInputEventArgs>(KeyInputHandler_OnKeyChangedUp,
                settingsLifetime, h => _keyInputHandler.KeyUp -= h);

            // Weak subscription with this control as owner, so the view model holding the handler
            // does not keep the control alive on its own.
            PropertyChangedWeakEventManager.AddHandler(ViewModel, ViewModel_PropertyChanged, this);

            // OperationFailed is looked up by name, so renaming that event means updating this
            // nameof as well.
            WeakEventHandlerManager.Subscribe<MultiAssetPlacementControlsViewModel,
                MultiAssetErrorEventArgs, MultiAssetPlacementControls>(placementControlsViewModel,
                nameof(MultiAssetPlacementControlsViewModel.OperationFailed), HandleOperationFailed);

            // When the eraser is switched off, the method stored by ViewModel_PropertyChanged is
            // restored rather than a fixed default.
            EraserTool.Command = new RelayCommand(_ =>
            {
                _isEraserToggled = EraserTool.IsChecked == true;
                ViewModel.AreaSelectionMethod = _isEraserToggled
                    ? MultiAssetPlacementAreaSelectionMethod.EraseStroke
                    : _areaSelectionMethodBeforeEraser;
            });
        }

        /// <summary>
        /// Releasing Shift ends the temporary erase and returns to Brush. While the eraser toggle
        /// is on, nothing is changed, so the toggle keeps EraseStroke.
        /// </summary>
        private void KeyInputHandler_OnKeyChangedUp(object? sender, KeyInputEventArgs e)
        {
            if (_isEraserToggled) return;
            if (ViewModel.IsBrushActive &&
                (e.Key == PhysicalKey.ShiftLeft || e.Key == PhysicalKey.ShiftRight))
                ViewModel.AreaSelectionMethod = MultiAssetPlacementAreaSelectionMethod.Brush;
        }

        /// <summary>
        /// Pressing either Shift key with the brush active starts a temporary erase. This path uses
        /// the global key handler's physical keys; the window key handlers below apply the same
        /// rule to Avalonia key codes.
        /// </summary>
        private void KeyInputHandler_OnKeyChangedDown(object? sender, KeyInputEventArgs e)
        {
            if (_isEraserToggled) return;
            if (ViewModel.IsBrushActive &&
                (e.Key == PhysicalKey.ShiftLeft || e.Key == PhysicalKey.ShiftRight))
                ViewModel.AreaSelectionMethod = MultiAssetPlacementAreaSelectionMethod.EraseStroke;
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);

            // Done on load, not in the constructor; a later load keeps the panel already added.
            if (!MultiAssetPlacementOptionsPanel.Children.OfType<MultiAssetPlacementOptionsWithoutBrush>().Any())
                MultiAssetPlacementOptionsPanel.Children.Add(new MultiAssetPlacementOptionsWithoutBrush());

            var ownerWindow = EltadorWindow.GetWindow(this);
            // Window events are subscribed only when the owner window differs from the one seen on
            // an earlier load, so reloading in the same window adds no duplicate handlers. The
            // removal lambdas use the local ownerWindow, so each one detaches from the window it
            // was attached to.
            if (ownerWindow is not null && !ReferenceEquals(ownerWindow, _ownerWindow))
            {
                _ownerWindow = ownerWindow;
                _ownerWindow.PointerWheelChanged += WeakEventHandler.Build<PointerWheelEventArgs>(OnMouseWheelChanged,
                    _applicationStateLifetime,
                    h => ownerWindow.PointerWheelChanged -= h);

                _ownerWindow.PointerMoved += WeakEventHandler.Build<PointerEventArgs>(Renderer_MouseMove,
                    _applicationStateLifetime,
                    h => ownerWindow.PointerMoved -= h);

                _ownerWindow.KeyUp += WeakEventHandler.Build<KeyEventArgs>(Window_KeyChangedUp,
                    _applicationStateLifetime,
                    h => ownerWindow.KeyUp -= h);
                _ownerWindow.KeyDown += WeakEventHandler.Build<KeyEventArgs>(Window_KeyChangedDown,
                    _applicationStateLifetime,
                    h => ownerWindow.KeyDown -= h);
            }
        }

        /// <summary>
        /// KeyModifiers must equal Control exactly, so Ctrl+Shift with the wheel does nothing. Any
        /// non-positive Y delta shrinks the radius; for example, a radius of 1.0 becomes 1.1 after
        /// one step up and 0.9 after one step down.
        /// </summary>
        private void OnMouseWheelChanged(object? sender, PointerWheelEventArgs e)
        {
            if (e.KeyModifiers != KeyModifiers.Control || !ViewModel.IsBrushActive) return;

            if (e.Delta.Y > 0)
                ViewModel.BrushRadius += 0.1f;
            else
                ViewModel.BrushRadius -= 0.1f;
        }

        private void Window_KeyChangedDown(object? sender, KeyEventArgs e)
        {
            if (_isEraserToggled) return;
            if (ViewModel.IsBrushActive &&
                (e.Key == Key.LeftShift || e.Key == Key.RightShift)
               )
                ViewModel.AreaSelectionMethod = MultiAssetPlacementAreaSelectionMethod.EraseStroke;
        }

        private void Window_KeyChangedUp(object? sender, KeyEventArgs e)
        {
            if (_isEraserToggled) return;
            if (ViewModel.IsBrushActive &&
                (e.Key == Key.LeftShift || e.Key == Key.RightShift)
               )
                ViewModel.AreaSelectionMethod = MultiAssetPlacementAreaSelectionMethod.Brush;
        }

        /// <summary>
        /// Each pointer move re-reads the Shift modifier, so the brush or erase state follows the
        /// real key state even when a key event did not reach this control.
        /// </summary>
        private void Renderer_MouseMove(object? sender, PointerEventArgs e)
        {
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (_isEraserToggled) return;

                if (!ViewModel.IsBrushActive) return;

                ViewModel.AreaSelectionMethod = e.KeyModifiers.HasFlag(KeyModifiers.Shift)
                    ? MultiAssetPlacementAreaSelectionMethod.EraseStroke
                    : MultiAssetPlacementAreaSelectionMethod.Brush;
            });
        }

        private void HandleOperationFailed(object? sender, MultiAssetErrorEventArgs e)
        {
            // Posted to the UI thread because the error dialog needs the owner window, and the
            // event may be raised from elsewhere.
            Dispatcher.UIThread.Post(() =>
            {
                RendererAssetLibraryDialogs.ShowOperationFailedMessage(EltadorWindow.GetWindow(this), e.Title, e.Message);
            });
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Every view model property change asks all routed commands to re-check CanExecute,
            // since those handlers read many view model properties.
            RoutedCommand.InvalidateRequerySuggested(TopLevel.GetTopLevel(this));
            if (e.PropertyName == nameof(ViewModel.AreaSelectionMethod))
                if (ViewModel.AreaSelectionMethod != MultiAssetPlacementAreaSelectionMethod.EraseStroke)
                {
                    _areaSelectionMethodBeforeEraser = ViewModel.AreaSelectionMethod;
                    Dispatcher.UIThread.Post(() => { _isEraserToggled = false; EraserTool.IsChecked = false; });
                }
        }

        private void MultiAssetsList_ContainerPrepared(object? sender, ContainerPreparedEventArgs e)
        {
            // Registered with handledEventsToo set to true, so the press still arrives after the
            // list item has already handled it for selection.
            e.Container.AddHandler(InputElement.PointerPressedEvent, AssetItem_OnPointerPressed,
                RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
        }

        private void AssetItem_OnPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Only a left button press removes the item; right and middle presses pass through.
            if (e.GetCurrentPoint(null).Properties.PointerUpdateKind != PointerUpdateKind.LeftButtonPressed) return;

            var item = (ListBoxItem)sender!;
            var itemViewModel = (MultiAssetPlacementItemViewModel)item.DataContext!;

            ViewModel.RemoveVariant(itemViewModel.VariantId);
            e.Handled = true;
        }

        private void MultiAssetsList_OnPointerWheelChanged(object? sender, PointerWheelEventArgs e)
        {
            // A vertical wheel scrolls the list sideways: a downward delta moves right, and any
            // other delta moves left.
            var scrollViewer = ((ListBox)sender!).FindDescendantOfType<ScrollViewer>();
            if (scrollViewer is null) return;

            if (e.Delta.Y < 0) scrollViewer.LineRight();
            else scrollViewer.LineLeft();

            e.Handled = true;
        }

        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        protected override Size MeasureOverride(Size availableSize)
        {
            var result = base.MeasureOverride(availableSize);

            // The ideal width adds each child's width and horizontal margins. AssetsSection counts
            // by its MinWidth rather than its desired width, so a long asset list does not widen
            // the ideal size. For example, MinWidth 200 plus another child of width 150 with
            // margins of 4 on each side gives 358. The height is the base measurement.
            EltadorApp.SetIdealSize(this,
                new Size(
                    MainGrid.Children.Sum(c =>
                        (c == AssetsSection ? c.MinWidth : c.DesiredSize.Width) + c.Margin.Left + c.Margin.Right),
                    result.Height));

            return result;
        }

        private void ConfirmPlacement_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Without the brush, confirming needs the Default distribution state; with the brush,
            // it needs pending brush data. Both cases also need no running preview generation and
            // no unfinished confirmation.
            if (!ViewModel.IsBrushActive)
                e.CanExecute = ViewModel.AssetDistributionState is AssetDistributionState.Default &&
                               !ViewModel.PreviewGenerationIsRunning &&
                               NoPendingConfirmation;
            else
                e.CanExecute = ViewModel?.HasPendingBrushDistributionData == true &&
                               !ViewModel.PreviewGenerationIsRunning &&
                               NoPendingConfirmation;
        }

        private void ConfirmPlacement_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            // The task is kept so NoPendingConfirmation blocks confirm and regenerate until it
            // finishes.
            _confirmationTask = ViewModel.ConfirmPlacementAsync();
        }

        private void RegeneratePlacement_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Without the brush, regenerating is allowed in every distribution state except
            // NoAssetMeshes.
            if (!ViewModel.IsBrushActive)
                e.CanExecute = ViewModel.AssetDistributionState is not AssetDistributionState.NoAssetMeshes &&
                               NoPendingConfirmation;
            else
                e.CanExecute = ViewModel.HasPendingBrushDistributionData &&
                               NoPendingConfirmation;
        }

        private void RegeneratePlacement_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.RegeneratePlacementAsync();
        }

        private void DiscardPlacement_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            // Discard uses unsaved distribution data without the brush and pending brush data with
            // it.
            if (!ViewModel.IsBrushActive)
                e.CanExecute = ViewModel.HasUnsavedDistributionData;
            else
                e.CanExecute = ViewModel.HasPendingBrushDistributionData;
        }

        private void ClearAll_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.SelectedVariants.Count > 0;
        }

        private void ClearAll_Executed(object? sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.ClearAssetSelection();
        }

        private async void DiscardPlacement_ExecutedAsync(object? sender, ExecutedRoutedEventArgs e)
        {
            // Placement is discarded only after the user confirms the dialog; a refusal returns
            // with nothing changed.
            var discard = await RendererAssetLibraryDialogs.ShowDiscardChangesConfimationDialogAsync(
                EltadorWindow.GetWindow(this),
                Assets.Placement_MultiAssetPlacement_DiscardPrompt_Title,
                Assets.Placement_MultiAssetPlacement_DiscardPrompt_Body,
                Assets.Placement_MultiAssetPlacement_DiscardPrompt_Button);

            if (!discard) return;

            try
            {
                // Exceptions from discarding are caught here and do not leave this async void
                // handler.
                await ViewModel.DiscardPlacementAsync();
            }
            catch
            {
                // ignored;
            }
        }

        private void PreviewCheckBox_Checked(object? sender, RoutedEventArgs e)
        {
            // Once activation finishes, command state is re-checked, since whether preview
            // generation is running affects ConfirmPlacement.
            ViewModel.ActivateAssetPreviewAsync().ContinueWith(_ =>
                RoutedCommand.InvalidateRequerySuggested(TopLevel.GetTopLevel(this)));
        }

        private void PreviewCheckBox_Unchecked(object? sender, RoutedEventArgs e)
        {
            ViewModel.DeactivateAssetPreviewAsync();
        }

        private void EraserTool_IsCheckedChanged(object? sender, RoutedEventArgs e)
        {
            // Unchecking restores the tab strip's selected method, or Brush when the tab strip is
            // missing or has no selection.
            ViewModel.AreaSelectionMethod = ((ToggleButton)sender!).IsChecked == true
                ? MultiAssetPlacementAreaSelectionMethod.EraseStroke
                : (MultiAssetPlacementAreaSelectionMethod?)AreaSelectionTabStrip?.SelectedValue ??
                  MultiAssetPlacementAreaSelectionMethod.Brush;
            e.Handled = true;
        }

        /// <summary>
        /// These routed commands are handled by the matching CanExecute and Executed methods above.
        /// </summary>
        public static readonly RoutedCommand ConfirmPlacementCommand = new RoutedCommand("ConfirmPlacement");
        public static readonly RoutedCommand DiscardPlacementCommand = new RoutedCommand("DiscardPlacement");
        public static readonly RoutedCommand RegeneratePlacementCommand = new RoutedCommand("RegeneratePlacement");
        public static readonly RoutedCommand ClearAllCommand = new RoutedCommand("ClearAll");
    }
}
