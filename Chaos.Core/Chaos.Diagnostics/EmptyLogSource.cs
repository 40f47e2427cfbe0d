/*
 * A log source that writes nothing, for programs that keep no log.
 */
using MicrosoftLogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Chaos.Diagnostics;

public sealed class EmptyLogSource : ILogSource
{
    public string Name => "";

    public bool IsEnabled(MicrosoftLogLevel logLevel) => false;

    public void Log(MicrosoftLogLevel logLevel, Exception? exception, string message)
    {
    }
}
