/*
 * Hosts one toast control in a floating overlay above its owner window. The class-wide Close
 * command is turned into a WindowClosedEvent raised on the toast. The handler that SetToast
 * attaches to that event clears the toast and closes the overlay. So a toast can be dismissed
 * either by raising the event itself or through the command.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;

namespace Eltador.Views;

public partial class ToastOverlayWindow : FloatingOverlayWindow
{
  public static readonly StyledProperty<Control> ToastProperty = AvaloniaProperty.Register<ToastOverlayWindow, Control>(nameof(Toast));

  static ToastOverlayWindow()
  {
    RoutedCommand.RegisterClassBinding<ToastOverlayWindow>(
      new CommandBinding(
        ApplicationCommands.Close,
        OnCloseExecuted
      )
    );
  }

  public ToastOverlayWindow(EltadorWindow owner) : base(owner)
  {
    InitializeComponent();
  }
  
  public Control Toast
  {
    get => GetValue(ToastProperty);
    private set => SetValue(ToastProperty, value);
  }
  
  private static void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
  {
    if (sender is ToastOverlayWindow window)
    {
      window.Toast?.RaiseEvent(new RoutedEventArgs(Window.WindowClosedEvent));
    }
  }

  public void SetToast(Control toast)
  {
    //this may become necessary to avoid privacy warning issues with showing the toast window before
    //the renderer window as well.
    OwnerWindow.IsVisible = true;

    toast.AddHandler(
      Window.WindowClosedEvent,
      (_, _) =>
      {
        Toast = null;
        Close();
      }
    );

    // The overlay adopts the toast's alignment, so its placement follows the toast.
    HorizontalAlignment = toast.HorizontalAlignment;
    VerticalAlignment = toast.VerticalAlignment;
    Toast = toast;
    Show();
  }
}
