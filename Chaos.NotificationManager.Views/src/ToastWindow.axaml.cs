/*
 * Shows one notification in a pop-up window and reports what the user does with it back to the
 * view model. The constructor binds the view model, adds the notification's actions as buttons and
 * hooks up auto-dismiss. On its first layout pass, the window checks whether the body text needs a
 * show-more toggle. Button handlers then log the choice, tell the view model, and either close the
 * window or raise the bubbling Snoozed event.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Chaos.NotificationManager.Interop;
using Chaos.NotificationManager.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Chaos.NotificationManager;

public partial class ToastWindow : AutoDismissWindow
{
    /// <summary>
    ///     Raised when the notification shown in this window is snoozed
    /// </summary>
    public static readonly RoutedEvent<SnoozedEventArgs> SnoozedEvent =
        RoutedEvent.Register<ToastWindow, SnoozedEventArgs>(
            "Snoozed",
            RoutingStrategies.Bubble
        );

    private readonly NotificationActionExecutor _notificationActionExecutor;
    /// <summary>
    /// Makes sure the body line count is checked only on the first measure; later passes keep
    /// whatever limit that check set.
    /// </summary>
    private bool _textHeightMeasured;

    public NotificationViewModel ViewModel { get; }

#pragma warning disable CS0618 // Obsolete
#pragma warning disable AVLN1003 // Constructor marked as obsolete
    /// <summary>
    /// For use only by the Avalonia Designer
    /// </summary>
    [Obsolete("For use only by the Avalonia Designer", true)]
    public ToastWindow()
        : this(
            NotificationApp.AvaloniaDesignerProduct,
            ThemeVariant.Default,
            GetMockViewModel(NotificationApp.AvaloniaDesignerResolve<INotificationProvider>()),
            NotificationApp.AvaloniaDesignerResolve<NotificationActionExecutor>()
        )
    {
    }
#pragma warning restore CS0618 // Obsolete
#pragma warning restore AVLN1003 // Constructor marked as obsolete

    internal static NotificationViewModel? GetMockViewModel(INotificationProvider provider)
    {
        // Throws if the provider has no current notifications. Otherwise it returns the first
        // batch entry that is not snoozed, or null once the enumerator runs out.
        var enumerator = provider.GetNotificationEnumerator(CancellationToken.None);
        if (provider.GetCurrentNotifications()
            .Count
            == 0)
        {
            throw new InvalidOperationException();
        }

        while (enumerator.MoveNextAsync()
            .AsTask()
            .Result)
        {
            var notification = enumerator.Current.FirstOrDefault(n => n.LocalState is not LocalState.Snoozed);
            if (notification is not null)
            {
                return new NotificationViewModel(NotificationApp.AvaloniaDesignerProduct, notification, provider);
            }
        }

        return null;
    }

    public ToastWindow(
            Product product,
            ThemeVariant themeVariant,
            NotificationViewModel viewModel,
            NotificationActionExecutor notificationActionExecutor
        )
        : base(product)
    {
        _notificationActionExecutor = notificationActionExecutor;
        // Compiled XAML bindings target NotificationViewModel, so the DataContext is set before
        // InitializeComponent builds the controls.
        DataContext = ViewModel = viewModel;
        RequestedThemeVariant = themeVariant;
        InitializeComponent();
        
        // add actions

        foreach (var action in ViewModel.Notification.Actions)
        {
            // These go after the two snooze buttons declared in XAML. The DataTemplate renders
            // each one as a NotificationActionButton wired to ExecuteNotificationAction.
            ToastActionItems.Items.Add(action);
        }

        // Hack: Make sure the AutoDismiss has proper binding
        if (AutoDismissProgressBar.IsVisible && !Avalonia.Controls.Design.IsDesignMode)
        {
            SetAutoDismissProgressBar(AutoDismissProgressBar);
        }

        NotificationWindowCloseBehaviour.Register(this, viewModel.Notification);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var result = base.MeasureOverride(availableSize);
        if (!_textHeightMeasured)
        {
            // On the first pass the body has no line limit, so TextLines holds its full wrapped
            // height. For example, a body that wraps to 5 lines is cut to 2, and the toggle is
            // shown.
            if (BodyText.TextLayout.TextLines.Count > 2)
            {
                // Uses Style priority rather than a local value, because a local value would
                // override the Expanded style's MaxLines of 0 and stop the text from expanding.
                BodyText.SetValue(TextBlock.MaxLinesProperty, 2, BindingPriority.Style);
                ExpandButton.IsVisible = true;
            }

            _textHeightMeasured = true;
        }
        return result;
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        InfoLogger?.Log(this, "Displaying notification {notification}", ViewModel.Notification.ID);
        ViewModel.OnNotificationShown();
    }

    protected override void OnAutoDismiss(CancelEventArgs e)
    {
        InfoLogger?.Log(this, "Notification {id} auto-dismissed", ViewModel.Notification.ID);
        // Reports the dismissal but leaves the event uncancelled, so the base class can still
        // close the window.
        ViewModel.OnNotificationDismissed();
    }

    private void ExecuteNotificationAction(object? sender, RoutedEventArgs e)
    {
        // Source is the clicked action button, whose DataContext is the NotificationAction it was
        // templated from.
        if (e.Source is Interactive {DataContext: NotificationAction action})
        {
            _notificationActionExecutor.Execute(Product, ViewModel.Notification, action);
            Close();
        }
    }

    private void Dismiss_Click(object? sender, RoutedEventArgs e)
    {
        InfoLogger?.Log(this, "Dismissing notification {id}", ViewModel.Notification.ID);
        ViewModel.OnNotificationDismissed();
        Close();
    }

    private void Snooze_OneHour_Click(object? sender, RoutedEventArgs e)
    {
        InfoLogger?.Log(this, "Snoozing notification {id} for one hour", ViewModel.Notification.ID);
        // Raises the bubbling event first so ancestors see the product, then lets the view model
        // record the snooze. The window itself is not closed here.
        RaiseEvent(SnoozedEventArgs.GetOneHourSnoozeEvent(Product));
        ViewModel.SnoozeOneHour();
    }

    private void Snooze_Tomorrow_Click(object? sender, RoutedEventArgs e)
    {
        InfoLogger?.Log(this, "Snoozing notification {id} until tomorrow", ViewModel.Notification.ID);
        RaiseEvent(SnoozedEventArgs.GetTomorrowSnoozeEvent(Product));
        ViewModel.SnoozeTomorrow();
    }
}
