/*
 * Modal confirmation window; its buttons close it and pass a boolean result to the caller awaiting
 * it, styled with the theme variant passed in.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Threading;
using Chaos.Eris.Avalonia;
using Chaos.NotificationManager.Interop;
using Chaos.NotificationManager.ViewModels;

namespace Chaos.NotificationManager;

public partial class DeleteCriticalNotificationPrompt : NotificationWindow
{
    public DeleteCriticalNotificationPrompt(Product product, ThemeVariant themeVariant)
        : base(product)
    {
        // Set before InitializeComponent so the loaded controls resolve their dynamic brushes
        // under this theme.
        RequestedThemeVariant = themeVariant;
        InitializeComponent();
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        DeleteButton.Focus();
    }

    private void Delete_Click(object? sender, RoutedEventArgs e)
    {
        // The argument given to Close becomes the dialog's awaited result.
        Close(true);
    }

    private void Cancel_Click(object? sender, RoutedEventArgs e)
    {
        Close(false);
    }
}
