using Eltador.Core.Logging;

namespace Eltador.Core;

/// <summary>
/// A logger that keeps nothing, for programs without a log.
/// </summary>
public class EmptyLogger : ILogger
{
    public void Log(LogLevel level, string message)
    {
    }
}
