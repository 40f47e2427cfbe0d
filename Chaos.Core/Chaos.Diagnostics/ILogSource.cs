/*
 * A named log writer. The Microsoft LogLevel overloads let ASP.NET Core logging be routed into it.
 */
using Microsoft.Extensions.Logging;

namespace Chaos.Diagnostics;

public interface ILogSource
{
    string Name { get; }

    bool IsEnabled(LogLevel logLevel);

    void Log(LogLevel logLevel, Exception? exception, string message);

    void Debug(string message) => Log(LogLevel.Debug, null, message);

    void Info(string message) => Log(LogLevel.Information, null, message);

    void Warning(string message) => Log(LogLevel.Warning, null, message);

    void Warning(Exception exception, string message) => Log(LogLevel.Warning, exception, message);

    void Error(string message) => Log(LogLevel.Error, null, message);

    void Error(Exception exception, string message) => Log(LogLevel.Error, exception, message);

    void Error(Exception exception) => Log(LogLevel.Error, exception, exception.Message);
}
