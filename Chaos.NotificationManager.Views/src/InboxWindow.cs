/*
 * Code-behind for the inbox window that forwards user actions (read, delete, snoozing, running
 * actions, opening settings) from markup events to the view model and logs any failure instead of
 * letting it escape. Two kinds of timers run here. The first is a 30-second timer that refreshes
 * every age binding in a dictionary; text elements add themselves to that dictionary when they
 * attach to the logical tree and remove themselves when they detach. The second kind is one timer
 * per notification control, kept in an attached property, which reports the notification as shown
 * after three seconds of being mostly visible. Shown reports that land in the same dispatcher pass
 * share one view-model batch.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Notifications;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Logging;
using Avalonia.Threading;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Chaos.Eris.Avalonia;
using Chaos.NotificationManager.Interop;
using Chaos.NotificationManager.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Avalonia.Input;
using Avalonia.Platform;

namespace Chaos.NotificationManager;

public partial class InboxWindow : NotificationWindow
{
    /// <summary>
    /// Each notification container owns at most one timer, so it is created once and restarted
    /// rather than recreated on every viewport change.
    /// </summary>
    private static readonly AttachedProperty<DispatcherTimer?> NotificationShownTimerProperty =
        AvaloniaProperty.RegisterAttached<InboxWindow, Control, DispatcherTimer?>(
        "NotificationShowTimer",
        default,
        false,
        BindingMode.OneWay);

    /// <summary>
    /// Remembers the last visibility verdict so that a data-context swap can restart the timer
    /// without waiting for another viewport change.
    /// </summary>
    private static readonly AttachedProperty<bool> IsNotificationOnscreenProperty =
        AvaloniaProperty.RegisterAttached<InboxWindow, Control, bool>("IsNotificationOnscreen");

    private static readonly TimeSpan NotificationShowDelay = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Keyed by the Run or TextBlock, so a detach removes exactly that entry and a re-attach
    /// overwrites it instead of adding a duplicate.
    /// </summary>
    private readonly Dictionary<AvaloniaObject, BindingExpressionBase> _notificationAgeBindings;
    private readonly HashSet<DispatcherTimer> _notificationShownTimers = [];
    private readonly DispatcherTimer _ageUpdateTimer;
    private readonly NotificationActionExecutor _notificationActionExecutor;
    /// <summary>
    /// Queued operation that disposes the open shown-batch; null or Completed means no batch is
    /// currently open.
    /// </summary>
    private DispatcherOperation? _commitShownNotificationsOperation;

    public InboxViewModel ViewModel { get; }

    [Obsolete("For use only by the Avalonia Designer", true)]
    public InboxWindow() : this(NotificationApp.AvaloniaDesignerProduct, ThemeVariant.Default, NotificationApp.AvaloniaDesignerResolve<InboxViewModel>(), NotificationApp.AvaloniaDesignerResolve<NotificationActionExecutor>()) { }

    public InboxWindow(
        Product product,
        ThemeVariant themeVariant,
        InboxViewModel viewModel,
        NotificationActionExecutor notificationActionExecutor) : base(product)
    {
        _notificationAgeBindings = [];
        _notificationActionExecutor = notificationActionExecutor;
        DataContext = ViewModel = viewModel;
        RequestedThemeVariant = themeVariant;

        // Sizes the window to three quarters of the screen's working area in device-independent
        // units; for example, a 1440-pixel working area at scaling 1.5 gives 1440 × 0.75 / 1.5 =
        // 720.
        if (Screens.ScreenFromPoint(this.PointToScreen(default)) is { } screen)
        {
            Height = screen.WorkingArea.Height * 0.75 / screen.Scaling;
        }

        InitializeComponent();

        _ageUpdateTimer = new DispatcherTimer(TimeSpan.FromMinutes(0.5), DispatcherPriority.Default, UpdateNotificationAges);
        _ageUpdateTimer.Start();
    }

    private void UpdateNotificationAges(object? sender, EventArgs e)
    {
        foreach (var binding in _notificationAgeBindings.Values)
        {
            // Age text depends on the current time, which raises no change notification, so the
            // target is re-read from the source on each tick.
            binding.UpdateTarget();
        }
    }

    private void OnDeactivated(object? sender, EventArgs e)
    {
        // The sender is a dialog shown by ShowModalDialog; when that dialog loses activation, this
        // inbox window closes, but only if the dialog owns no windows and the inbox is not shown
        // in the taskbar.
        if (sender is Window { OwnedWindows: { Count: 0 }} && ShowInTaskbar == false)
        {
            Close();
        }
    }

    private Task<T?> ShowModalDialog<T>(NotificationWindow dialog)
    {
        dialog.Deactivated += OnDeactivated;
        // Unhooked on Closing so that the deactivation that comes with the dialog closing never
        // reaches OnDeactivated.
        dialog.Closing += (_, _) => dialog.Deactivated -= OnDeactivated;

        // Completes with the value the dialog closes with, or default (false for bool) when it
        // closes without one.
        return dialog.ShowDialog<T?>(this);
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);

        // Stops the timer ticking on a closed window and drops the references to its text
        // elements.
        _ageUpdateTimer.Stop();
        _notificationAgeBindings.Clear();
        foreach (var shownTimer in _notificationShownTimers)
        {
            shownTimer.Stop();
        }
        _notificationShownTimers.Clear();
    }

    private void ExecuteNotificationAction(object? sender, RoutedEventArgs e)
    {
        // An action button's DataContext is the action, and its Parent is the item container in
        // the action list. The ItemsControl that owns that container carries the notification.
        if (e.Source is not Interactive { DataContext: NotificationAction action, Parent: Control { } actionContainerControl } interactive)
        {
            return;
        }

        if (ItemsControl.ItemsControlFromItemContainer(actionContainerControl) is not { DataContext: Notification notification })
        {
            return;
        }

        try
        {
            _notificationActionExecutor.Execute(Product, notification, action);

            // Running an action marks the notification read unless its LocalState is Action.
            if (notification.LocalState != LocalState.Action)
            {
                ViewModel.MarkNotificationsAsRead([notification]);
            }
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    private void MarkNotificationAsRead(object? sender, RoutedEventArgs e)
    {
        if (e.Source is not Interactive { DataContext: Notification notification })
        {
            return;
        }

        InfoLogger?.Log(this, "Marking notification {id} as read", notification.ID);

        try
        {
            ViewModel.MarkNotificationsAsRead([notification]);
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    private void MarkAllAsRead(object? sender, RoutedEventArgs e)
    {
        InfoLogger?.Log(this, "Marking all as read");

        try
        {
            ViewModel.MarkNotificationsAsRead(ViewModel.UnreadNotifications);
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    /// <summary>
    /// async void handler, so the try block also has to catch anything thrown after the await.
    /// </summary>
    private async void DeleteNotification(object? sender, RoutedEventArgs e)
    {
        if (e.Source is Interactive { DataContext: Notification notification })
        {
            try
            {
                // Only critical notifications with the warning enabled get the prompt. Cancelling,
                // or closing the prompt without a result, returns before anything is deleted.
                if (notification.Severity == Severity.Critical && ViewModel.WarnBeforeDeletingCriticalNotification)
                {
                    var dialog = new DeleteCriticalNotificationPrompt(Product, ActualThemeVariant);
                    var dialogResult = await ShowModalDialog<bool>(dialog);
                    if (!dialogResult)
                    {
                        return;
                    }

                    // The checkbox is read after the dialog has closed, and it can only turn the
                    // warning off.
                    if (dialog.DoNotShowAgainCheckBox.IsChecked == true)
                    {
                        ViewModel.WarnBeforeDeletingCriticalNotification = false;
                    }
                }

                InfoLogger?.Log(this, "Deleting notification {id}", notification.ID);

                ViewModel.DeleteNotification(notification);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }
    }

    private void CreatedAtRun_Attached(object? sender, LogicalTreeAttachmentEventArgs e)
    {
        // Only Runs whose Text is bound are tracked, since UpdateTarget needs a binding
        // expression.
        if (sender is Run run && Avalonia.Data.BindingOperations.GetBindingExpressionBase(run, Run.TextProperty) is {} binding)
        {
            _notificationAgeBindings[run] = binding;
        }
    }

    private void SectionHeaderRun_Attached(object? sender, LogicalTreeAttachmentEventArgs e)
    {
        if (sender is TextBlock textBlock && Avalonia.Data.BindingOperations.GetBindingExpressionBase(textBlock, TextBlock.TextProperty) is { } binding)
        {
            _notificationAgeBindings[textBlock] = binding;
        }
    }

    private void NotificationAgeControl_Detached(object? sender, LogicalTreeAttachmentEventArgs e)
    {
        if (sender is AvaloniaObject obj)
        {
            _notificationAgeBindings.Remove(obj);
        }
    }

    private void OnOverflowButtonLoaded(object? sender, RoutedEventArgs e)
    {
        if (sender is Avalonia.Controls.Button button)
        {
            //update overflow button tag to reflect whether overflow flyout is open or not
            button.Classes.CollectionChanged += (_, _) => button.Tag = button.Classes.Contains(":flyout-open");
        }
    }

    private void Notification_ViewportChanged(object? sender, EffectiveViewportChangedEventArgs e)
    {
        // Notifications already reported as seen are skipped; a null ReportedInteractions counts
        // as not seen.
        if (sender is Control { DataContext: Notification notification } control && !(notification.ReportedInteractions?.HasFlag(InteractionKind.SeenByUser) ?? false))
        {
            var viewport = e.EffectiveViewport.Intersect(new Rect(control.Bounds.Size));
            // Counts as onscreen when more than two thirds of the height is visible. For a control
            // 90 tall, 61 visible qualifies and exactly 60 does not.
            if (viewport.Height > (control.Bounds.Height * (2.0 / 3)))
            {
                control.SetValue(IsNotificationOnscreenProperty, true);

                StartNotificationShownTimer(control, notification);
            }
            else
            {
                // Scrolling away before three seconds stops the timer, so the notification is not
                // reported yet.
                control.GetValue(NotificationShownTimerProperty)?.Stop();
                control.SetValue(IsNotificationOnscreenProperty, false);
            }
        }
    }

    private void StartNotificationShownTimer(Control control, Notification notification)
    {
        // Silent notifications never get a timer, so they are never reported as shown from here.
        if (notification.Presentation.Display == NotificationDisplay.Silent)
        {
            return;
        }

        var timer = control.GetValue(NotificationShownTimerProperty);
        if (timer is null)
        {
            timer = new DispatcherTimer(NotificationShowDelay, DispatcherPriority.Default, (s, _) =>
            {
                // The first timer to fire with no open batch opens one and queues its Dispose on
                // the UI thread. Timers firing before that queued call runs join the same batch,
                // so their shown reports are committed together.
                if (_commitShownNotificationsOperation is null or { Status: DispatcherOperationStatus.Completed })
                {
                    _commitShownNotificationsOperation = Dispatcher.UIThread.InvokeAsync(ViewModel.BeginBatchNotificationModification().Dispose);
                }

                ViewModel.OnNotificationShown(notification);
                ((DispatcherTimer)s!).Stop();
            });

            control.SetValue(NotificationShownTimerProperty, timer);
            _notificationShownTimers.Add(timer);
        }

        timer.Start();
    }

    private void Notification_DataContextChanged(object? sender, EventArgs e)
    {
        var control = (Control)sender!;
        // A changed DataContext means the container now shows another notification. The old
        // timer's closure captured the previous notification, so it is stopped and discarded.
        if (control.GetValue(NotificationShownTimerProperty) is { } oldTimer)
        {
            oldTimer.Stop();
            _notificationShownTimers.Remove(oldTimer);
        }
        control.ClearValue(NotificationShownTimerProperty);

        // If the container was last judged onscreen, the new notification starts its own
        // three-second wait immediately.
        if (control.IsAttachedToVisualTree() && control.GetValue(IsNotificationOnscreenProperty))
        {
            if (control.DataContext is Notification notification)
            {
                StartNotificationShownTimer(control, notification);
            }
        }
    }

    private void Settings_Click(object? sender, RoutedEventArgs e)
    {
        InfoLogger?.Log(this, "Opening settings");

        try
        {
            if (NotificationApp.Current?.SettingsUri is { } uri)
            {
                // UseShellExecute hands the URI to the system's default handler. Nothing happens
                // when there is no current app or no SettingsUri.
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            }
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    private void SnoozeOneHour(object? sender, RoutedEventArgs e)
    {
        // Snoozing is ignored for notifications whose LocalState is Action; SnoozeTomorrow applies
        // the same rule.
        if (e.Source is not Interactive { DataContext: Notification notification } || notification.LocalState == LocalState.Action)
        {
            return;
        }

        InfoLogger?.Log(this, "Snoozing notification {id} for one hour", notification.ID);

        try
        {
            ViewModel.SnoozeOneHour(notification);
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    private void SnoozeTomorrow(object? sender, RoutedEventArgs e)
    {
        if (e.Source is not Interactive { DataContext: Notification notification } || notification.LocalState == LocalState.Action)
        {
            return;
        }

        InfoLogger?.Log(this, "Snoozing notification {id} until tomorrow", notification.ID);

        try
        {
            ViewModel.SnoozeTomorrow(notification);
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    private void NotificationSections_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (MarkAllAsReadButton is { } button)
        {
            // The button is hidden only when the archive tab is among the newly selected items;
            // selecting any other tab shows it again.
            button.IsVisible = !e.AddedItems.Contains(ArchiveTab);
        }
    }
}
