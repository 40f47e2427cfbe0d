/*
 * A named log writer. The Microsoft LogLevel overloads let ASP.NET Core logging be routed into it;
 * the product's own LogLevel maps onto them.
 */
using MicrosoftLogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Chaos.Diagnostics;

public interface ILogSource
{
    string Name { get; }

    bool IsEnabled(MicrosoftLogLevel logLevel);

    void Log(MicrosoftLogLevel logLevel, Exception? exception, string message);

    void Log(LogLevel logLevel, string message) => Log((MicrosoftLogLevel)(int)logLevel, null, message);

    void Debug(string message) => Log(MicrosoftLogLevel.Debug, null, message);

    void Debug(Exception exception, string message) => Log(MicrosoftLogLevel.Debug, exception, message);

    void Info(string message) => Log(MicrosoftLogLevel.Information, null, message);

    void Warning(string message) => Log(MicrosoftLogLevel.Warning, null, message);

    void Warning(Exception exception, string message) => Log(MicrosoftLogLevel.Warning, exception, message);

    void Error(string message) => Log(MicrosoftLogLevel.Error, null, message);

    void Error(Exception exception) => Log(MicrosoftLogLevel.Error, exception, exception.Message);

    void Error(Exception exception, string message) => Log(MicrosoftLogLevel.Error, exception, message);

    void Critical(Exception exception) => Log(MicrosoftLogLevel.Critical, exception, exception.Message);
}

/// <summary>
/// A log source named after the component T.
/// </summary>
public interface ILogSource<T> : ILogSource;
