using System.Diagnostics;

namespace Eltador.Execution;

public static partial class ProcessProviderExtensions
{
    /// <summary>Opens a file, folder or URI in its registered handler.</summary>
    public static IProcessHandle? Start(this IProcessProvider processProvider, string? path) =>
        processProvider.Start(new ProcessStartInfo(path ?? string.Empty) { UseShellExecute = true });
}
