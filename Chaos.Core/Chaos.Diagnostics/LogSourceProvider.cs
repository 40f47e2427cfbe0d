/*
 * Writes log lines to standard error. The lowest level written is read once from the
 * CHAOS_LOG_LEVEL environment variable (a Microsoft LogLevel name) and is Information otherwise.
 */
using Microsoft.Extensions.Logging;

namespace Chaos.Diagnostics;

public sealed class LogSourceProvider : ILogSourceProvider
{
    private static readonly object WriteLock = new();

    private readonly LogLevel _minimumLevel =
        Enum.TryParse(Environment.GetEnvironmentVariable("CHAOS_LOG_LEVEL"), true, out LogLevel level) ? level : LogLevel.Information;

    public ILogSource Create(string name) => new LogSource(name, _minimumLevel);

    private sealed class LogSource(string name, LogLevel minimumLevel) : ILogSource
    {
        public string Name => name;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None && logLevel >= minimumLevel;

        public void Log(LogLevel logLevel, Exception? exception, string message)
        {
            if (!IsEnabled(logLevel))
                return;

            var line = $"{DateTime.UtcNow:HH:mm:ss.fff} [{logLevel}] {name}: {message}";
            if (exception is not null)
                line += Environment.NewLine + exception;

            lock (WriteLock)
                Console.Error.WriteLine(line);
        }
    }
}
