/*
 * A log source that writes nothing, for programs that keep no log.
 */
using Microsoft.Extensions.Logging;

namespace Chaos.Diagnostics;

public sealed class EmptyLogSource : ILogSource
{
    public string Name => "";

    public bool IsEnabled(LogLevel logLevel) => false;

    public void Log(LogLevel logLevel, Exception? exception, string message)
    {
    }
}
