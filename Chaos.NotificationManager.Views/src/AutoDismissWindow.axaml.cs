/*
 * Counts a notification window down to closing while an assigned progress bar animates from its
 * current value to zero. Hovering cancels the running animation and pauses a stopwatch, and
 * leaving starts a new run for only the remaining time. A run that finishes uncancelled lets
 * subclasses veto the close through OnAutoDismiss. SetAutoDismissProgressBar must be called first;
 * until then the pointer handlers do nothing.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Styling;

namespace Chaos.NotificationManager
{
    public abstract class AutoDismissWindow : NotificationWindow
    {
        public static readonly StyledProperty<TimeSpan> AutoDismissDurationProperty =
            AvaloniaProperty.Register<AutoDismissWindow, TimeSpan>(nameof(AutoDismissDuration), TimeSpan.FromSeconds(10));

        /// <summary>
        /// Belongs to the current animation run and is cleared once a run completes uncancelled.
        /// </summary>
        private CancellationTokenSource? _autoDismissCancellation;
        private ProgressBar? _autoDismissProgressBar;
        /// <summary>
        /// Runs from construction and is stopped only while the pointer is over the window, so its
        /// elapsed time is the part of the duration already spent.
        /// </summary>
        private readonly Stopwatch _autoDismissTimer = Stopwatch.StartNew();

        public TimeSpan AutoDismissDuration => GetValue(AutoDismissDurationProperty);

        protected AutoDismissWindow(Product product) : base(product)
        {
        }

        protected void SetAutoDismissProgressBar(ProgressBar progressBar)
        {
            _autoDismissProgressBar = progressBar;

            // If the pointer is already over the window, the first run is left to the
            // pointer-exited handler.
            if (!IsPointerOver)
                ResumeAutoDismissAnimation();
        }

        private async Task ResumeAutoDismissAnimation()
        {
            if (_autoDismissProgressBar is null)
                throw new InvalidOperationException($"{nameof(SetAutoDismissProgressBar)} must be called.");

            Animation animation = new()
            {
                FillMode = FillMode.Forward,
                Duration = AutoDismissDuration - _autoDismissTimer.Elapsed,
                Children =
                {
                    new KeyFrame
                    {
                        Setters =
                        {
                            new Setter
                            {
                                Property = RangeBase.ValueProperty,
                                Value = _autoDismissProgressBar.Value
                            }
                        }
                    },
                    new KeyFrame
                    {
                        Cue = new Cue(1),
                        Setters =
                        {
                            new Setter
                            {
                                Property = RangeBase.ValueProperty,
                                Value = 0.0
                            }
                        }
                    }
                }
            };

            _autoDismissCancellation?.Dispose();
            // The local copy ties this run to its own source, so a later run replacing the field
            // cannot change what this run checks after awaiting.
            CancellationTokenSource cts = _autoDismissCancellation = new();
            _autoDismissTimer.Start();

            // When the time is already used up, the close is offered at once without animating.
            if (animation.Duration > TimeSpan.Zero)
                await animation.RunAsync(_autoDismissProgressBar, cts.Token);

            // Cancellation means the pointer entered or the window closed, and that run ends
            // without closing.
            if (!cts.IsCancellationRequested)
            {
                CancelEventArgs e = new();
                OnAutoDismiss(e);

                if (!e.Cancel)
                    Close();

                cts.Dispose();
                _autoDismissCancellation = null;
            }
        }

        protected virtual void OnAutoDismiss(CancelEventArgs e)
        {
        }

        protected override void OnPointerEntered(PointerEventArgs e)
        {
            if (_autoDismissProgressBar is not null)
            {
                _autoDismissCancellation?.Cancel();
                _autoDismissTimer.Stop();
            }

            base.OnPointerEntered(e);
        }

        protected override void OnPointerExited(PointerEventArgs e)
        {
            if (_autoDismissProgressBar is not null)
                ResumeAutoDismissAnimation();

            base.OnPointerExited(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            _autoDismissCancellation?.Cancel();
            base.OnClosed(e);
            _autoDismissCancellation?.Dispose();
        }
    }
}
