/*
 * A popup whose open state follows its placement target. It opens when the target gains keyboard
 * focus. It closes when the target is disabled, when focus leaves both the target and the popup
 * content, on Enter or Escape, or on a click that lands on the popup host itself. Opening focuses
 * the content and hooks pointer events on the content's visual parent, and closing unhooks them.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.VisualTree;

namespace Eltador.Views.VideoRecording
{
    public sealed partial class TimerPopup : Popup
    {
        /// <summary>
        /// The key handler is registered as tunnelling, so it sees Enter and Escape before controls
        /// inside the popup can handle them.
        /// </summary>
        static TimerPopup()
        {
            UseLayoutRoundingProperty.OverrideMetadata<TimerPopup>(new StyledPropertyMetadata<bool>(true));
            InputElement.KeyDownEvent.AddClassHandler<TimerPopup>(OnPreviewKeyDown, RoutingStrategies.Tunnel);
        }

        public TimerPopup()
        {
            Opened += OnOpened;
            Closed += OnClosed;
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Moving the subscription from the old target to the new one means only the current
            // target's changes drive IsOpen.
            if (e.Property == PlacementTargetProperty)
            {
                if (e.OldValue is Control oldControl)
                {
                    oldControl.PropertyChanged -= OnPlacementTargetPropertyChanged;
                }

                if (e.NewValue is Control newControl)
                {
                    newControl.PropertyChanged += OnPlacementTargetPropertyChanged;
                }
            }
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            // Marking presses handled stops them bubbling past the popup to ancestors.
            e.Handled = true;
        }

        private void OnPlacementTargetPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.Property == InputElement.IsEnabledProperty)
            {
                IsOpen = false;
            }
            else if (e.Property == InputElement.IsKeyboardFocusWithinProperty)
            {
                if (e.NewValue is bool boolValue && boolValue)
                {
                    IsOpen = true;
                }
                else if (Child?.IsKeyboardFocusWithin != true)
                {
                    IsOpen = false;
                }
            }
        }

        private void OnOpened(object? sender, EventArgs e)
        {
            if (Child == null)
            {
                return;
            }

            Child.Focus();
            // _popupHost holds the content's visual parent. OnClosed uses it to remove these same
            // handlers and then clears it.
            _popupHost = (Control?)Child.GetVisualParent();
            if (_popupHost != null)
            {
                _popupHost.PointerPressed += HostElement_MouseDown;
                _popupHost.PointerCaptureLost += HostElement_SubElementLostCapture;
            }
        }

        private void HostElement_MouseDown(object? sender, PointerPressedEventArgs e)
        {
            if (e.Source == _popupHost)
            {
                // Close the popup even if user clicks outside the Popup area.
                IsOpen = false;
            }
        }

        private void HostElement_SubElementLostCapture(object? sender, PointerCaptureLostEventArgs e)
        {
            if (e.Source != _popupHost && e.Pointer.Captured == null)
            {
                // Keep the popup host capturing the mouse while the popup is open.
                e.Pointer.Capture(_popupHost);
            }
        }

        private void OnClosed(object? sender, EventArgs e)
        {
            if (_popupHost != null)
            {
                _popupHost.PointerPressed -= HostElement_MouseDown;
                _popupHost.PointerCaptureLost -= HostElement_SubElementLostCapture;
                _popupHost = null;
            }
        }

        private static void OnPreviewKeyDown(TimerPopup popup, KeyEventArgs e)
        {
            // Keys already handled by an earlier tunnelling handler are left alone.
            if (!e.Handled)
            {
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                {
                    popup.IsOpen = false;
                    e.Handled = true;
                }
            }
        }
    }
}
