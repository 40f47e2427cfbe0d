/*
 * Keeps at most one window of a given type open: a request while one is showing activates and
 * restores that window instead of creating another. A new window comes from the override
 * container's factory or from the default one. It is then shown as a CAD dialog, as an owned modal
 * dialog or as a plain window. The task tracking it clears the current entry when it finishes. On
 * Windows, a foreground permission is requested from the CAD environment before a CAD dialog or
 * plain window is shown.
 */
using System;
using System.Threading.Tasks;

using Autofac;

using Avalonia.Controls;

using Eltador.AvaloniaTheme;
using Eltador.Cad;

namespace Eltador.Views;

public class SingleInstanceWindowManager<T> : IWindowProvider<T> where T : EltadorWindow
{
  private readonly Func<T>          _factory;
  private readonly ICadEnvironment  _cadEnvironment;
  
  private (T Window, Task Task)? _current;

  public         T CurrentWindow => _current?.Window;

  public SingleInstanceWindowManager(
    Func<T>  factory,
    ICadEnvironment cadEnvironment)
  {
    _factory = factory;
    _cadEnvironment = cadEnvironment;
  }
  
  public Task ShowAsync(IComponentContext componentContextOverride = null, Action<T> onActivated = null, Action<T> onClosed = null)
  {
    var (window, task) = ShowInternal(componentContextOverride);

    onActivated?.Invoke(window);
    
    return task.ContinueWith(
      _ =>
      {
        onClosed?.Invoke(window);
      }
    );
  }

  private (T Window, Task Task) ShowInternal(IComponentContext componentContextOverride)
  {
    // Callers that reuse an open window get the same task, so their onClosed callbacks fire when
    // that window closes.
    if (_current is { } current)
    {
      current.Window.ActivateAndRestore();
      
      return current;
    }
    {
      var window = (componentContextOverride?.Resolve<Func<T>>() ?? _factory).Invoke();

      var task = (window as DialogWindow) switch
      {
        { } when window.EltadorTheme == EltadorTheme.None => PrepareToShowCadWindowAsync()
          .ContinueWith(
              static (_, objectParam) => ((DialogWindow)objectParam).ShowAsCadDialogAsync(),
              window,
              TaskScheduler.FromCurrentSynchronizationContext()
          )
          .Unwrap(),
        { } dialog when window.Owner is Window ownerWindow => dialog.ShowDialog(ownerWindow),
        _ => ShowWindowAsync(window)
      };

      var shown = (window, task.ContinueWith(
        _ =>
        {
          _current = null;
        }
      )
      );

      _current = shown;

      return shown;
    }
  }

  private Task ShowWindowAsync(T window)
  {
    // The task completes when the window closes, not when it is shown; showing happens later on
    // the UI context, after the preparation task.
    var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

    PrepareToShowCadWindowAsync()
      .ContinueWith(
        _ => window.Show(),
        TaskScheduler.FromCurrentSynchronizationContext()
      );

    window.Closed += (_, _) => tcs.SetResult();

    return tcs.Task;
  }

  private Task PrepareToShowCadWindowAsync()
  {
    return OperatingSystem.IsWindowsVersionAtLeast(5)
      ? _cadEnvironment.AllowSetForegroundWindowAsync(Environment.ProcessId)
      : Task.CompletedTask;
  }

  T IWindowProvider<T>.GetOrCreateWindow() => ShowInternal(null).Window;
}
