/*
 * Shows a short confirmation that a notification was snoozed until a given time, using the
 * product's culture and the requested theme. By default it dismisses itself after four seconds,
 * with the bottom progress bar showing the countdown, or it closes at once when the close button
 * is clicked.
 */
namespace Chaos.NotificationManager;

using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Eris.Avalonia;

public partial class SnoozeConfirmWindow : AutoDismissWindow
{
    [Obsolete("For use only by the Avalonia Designer", true)]
    public SnoozeConfirmWindow()
        : this(NotificationApp.AvaloniaDesignerProduct, ThemeVariant.Default, "tomorrow")
    { }

    public SnoozeConfirmWindow(Product product, ThemeVariant themeVariant, string dueTime)
        : base(product)
    {
        RequestedThemeVariant = themeVariant;
        InitializeComponent();
        // The localised template takes dueTime as its first argument, e.g. a short time or the
        // localised word for tomorrow.
        SnoozeText.Text = string.Format(LocalisedStringExtension.GetString(LocalisedStringKey.snooze_feedback_, Product.Culture), dueTime);
        // The countdown bar is linked only at runtime and only when it is visible, so the designer
        // shows a static full bar.
        if (AutoDismissProgressBar.IsVisible && !Design.IsDesignMode)
            SetAutoDismissProgressBar(AutoDismissProgressBar);
    }

    static SnoozeConfirmWindow()
    { 
        AutoDismissDurationProperty.OverrideDefaultValue<SnoozeConfirmWindow>(TimeSpan.FromSeconds(4));
    }

    private void Dismiss_Click(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
