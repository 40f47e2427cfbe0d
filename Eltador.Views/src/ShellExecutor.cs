/*
 * Launches a command through the operating system shell, such as opening a URI with its default
 * handler, using the injected process provider.
 */
using System.Diagnostics;

using Eltador.Execution;

namespace Eltador.Views;

public class ShellExecutor
{
  private readonly IProcessProvider _processProvider;

  public ShellExecutor(IProcessProvider processProvider)
  {
    _processProvider = processProvider;
  }

  public void Execute(string command)
  {
    _processProvider.Start(new ProcessStartInfo(command) { UseShellExecute = true });
  }
}
