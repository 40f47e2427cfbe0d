/*
 * The product's logger: plain messages by level, and exceptions with an optional message.
 */
namespace Eltador.Core.Logging;

public interface ILogger
{
    void Log(LogLevel level, string message);

    void LogDebug(string message) => Log(LogLevel.Debug, message);

    void LogInformation(string message) => Log(LogLevel.Information, message);

    void LogWarning(string message) => Log(LogLevel.Warning, message);

    void LogError(string message) => Log(LogLevel.Error, message);

    void LogException(Exception exception, string? message = null, LogLevel level = LogLevel.Warning) =>
        Log(level, message is null ? exception.ToString() : $"{message}{Environment.NewLine}{exception}");
}
