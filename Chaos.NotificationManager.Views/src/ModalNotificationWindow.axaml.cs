/*
 * Backs a centred modal window that presents one notification, with its view model as data context
 * so the markup can bind the title, body and button visibility. The constructor appends each
 * custom action after the two snooze buttons declared in markup and registers a shared close
 * behaviour for the notification. The button handlers log first, then report dismissal or snooze
 * to the view model. A custom action runs through the executor and then closes the window. Opening
 * the window reports it as shown.
 */
using Avalonia.Interactivity;
using Chaos.NotificationManager.ViewModels;
using System;

namespace Chaos.NotificationManager;

public partial class ModalNotificationWindow : NotificationWindow
{
    private readonly NotificationActionExecutor _notificationActionExecutor;
    private NotificationViewModel ViewModel { get; }

    /// <summary>
    /// The obsolete flag is set as an error, so any call from code fails to compile. The designer
    /// gets a mock view model and resolved services.
    /// </summary>
    [Obsolete("For use only by the Avalonia Designer", true)]
    public ModalNotificationWindow()
        : this(
            NotificationApp.AvaloniaDesignerProduct,
            Avalonia.Styling.ThemeVariant.Default,
            ToastWindow.GetMockViewModel(NotificationApp.AvaloniaDesignerResolve<INotificationProvider>()),
            NotificationApp.AvaloniaDesignerResolve<NotificationActionExecutor>()
        )
    {
    }

    public ModalNotificationWindow(
        Product product,
        Avalonia.Styling.ThemeVariant themeVariant,
        NotificationViewModel viewModel,
        NotificationActionExecutor notificationActionExecutor
    ) : base(product)
    {
        _notificationActionExecutor = notificationActionExecutor;
        // This is set before InitializeComponent so the compiled bindings have a source when the
        // markup loads.
        DataContext = ViewModel = viewModel;
        RequestedThemeVariant = themeVariant;
        InitializeComponent();
        
        // Items added here follow the snooze buttons already in ActionItems, so custom actions
        // appear after them.
        foreach (var action in ViewModel.Notification.Actions)
        {
            ActionItems.Items.Add(action);
        }

        NotificationWindowCloseBehaviour.Register(this, viewModel.Notification);
    }

    private void Dismiss_Click(object sender, RoutedEventArgs e)
    {
        InfoLogger?.Log(this, "Dismissing notification {id}", ViewModel.Notification.ID);
        ViewModel.OnNotificationDismissed();
        Close();
    }

    private void SnoozeOneHour_Click(object sender, RoutedEventArgs e)
    {
        InfoLogger?.Log(this, "Snoozing notification {id} for one hour", ViewModel.Notification.ID);
        RaiseEvent(SnoozedEventArgs.GetOneHourSnoozeEvent(Product));
        ViewModel.SnoozeOneHour();
    }

    private void SnoozeTomorrow_Click(object sender, RoutedEventArgs e)
    {
        InfoLogger?.Log(this, "Snoozing notification {id} until tomorrow", ViewModel.Notification.ID);
        RaiseEvent(SnoozedEventArgs.GetTomorrowSnoozeEvent(Product));
        ViewModel.SnoozeTomorrow();
    }
    
    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        InfoLogger?.Log(this, "Displaying notification {notification}", ViewModel.Notification.ID);
        ViewModel.OnNotificationShown();
    }

    private void NotificationAction_Click(object sender, RoutedEventArgs e)
    {
        // The data template binds each action button's DataContext to its action. A click whose
        // source carries no NotificationAction is ignored and leaves the window open.
        if (e.Source is Avalonia.Interactivity.Interactive { DataContext: NotificationAction action })
        {
            _notificationActionExecutor.Execute(Product, ViewModel.Notification, action);
            Close();
        }
    }
}
