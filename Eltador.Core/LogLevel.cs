/*
 * Log severities in rising order, from Debug (underlying value 0) to Error (3).
 */
namespace Eltador.Core.Logging;

public enum LogLevel
{
    Debug,
    Information,
    Warning,
    Error,
}
