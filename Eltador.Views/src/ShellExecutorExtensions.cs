/*
 * Binds the hyperlink navigation command on an element so that clicked links open through a
 * ShellExecutor, which is resolved from the Autofac container when none is passed.
 */
using System;

using Autofac;

using Avalonia.Input;

using Eltador.AvaloniaTheme;

namespace Eltador.Views;

public static class ShellExecutorExtensions
{
  public static void InstallHyperlinkButtonUriNavigation
  (
    this           InputElement inputElement,
    Action<Exception>  errorHandler   = null,
    ShellExecutor      shellExecutor  = null)
  {
    // If no shell executor is provided, we resolve it from the current Autofac container
    shellExecutor ??= AvaloniaContext.Current.Resolve<ShellExecutor>();
    
    RoutedCommand
      .GetCommandBindings(inputElement)
      .Add(
        new CommandBinding
        (
          HyperlinkButton.RequestNavigateCommand,
          (sender, e) =>
          {
            // Handle Hyperlink button
            var uriString = e?.Parameter switch
            {
              Uri uri       => uri.ToString(),
              _             => (e?.Source as HyperlinkButton)?.NavigateUri?.AbsoluteUri
            };

            if (uriString is not null)
            {
              try
              {
                shellExecutor.Execute(uriString);
              }
              catch (Exception exception)
              {
                // Failures go only to the optional handler; without one they are dropped, and in
                // both cases the event is still marked handled.
                errorHandler?.Invoke(exception);
              }
              
              e.Handled = true;
            }
          }
        )
      );
  }
}
