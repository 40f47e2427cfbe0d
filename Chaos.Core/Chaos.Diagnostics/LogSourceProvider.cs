/*
 * Writes log lines to standard error. The lowest level written is read once from the
 * CHAOS_LOG_LEVEL environment variable (a Microsoft LogLevel name) and is Information otherwise.
 */
using MicrosoftLogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Chaos.Diagnostics;

public sealed class LogSourceProvider : ILogSourceProvider
{
    private static readonly object WriteLock = new();

    private readonly MicrosoftLogLevel _minimumLevel =
        Enum.TryParse(Environment.GetEnvironmentVariable("CHAOS_LOG_LEVEL"), true, out MicrosoftLogLevel level) ? level : MicrosoftLogLevel.Information;

    public ILogSource Create(string name) => new LogSource(name, _minimumLevel);

    private sealed class LogSource(string name, MicrosoftLogLevel minimumLevel) : ILogSource
    {
        public string Name => name;

        public bool IsEnabled(MicrosoftLogLevel logLevel) => logLevel != MicrosoftLogLevel.None && logLevel >= minimumLevel;

        public void Log(MicrosoftLogLevel logLevel, Exception? exception, string message)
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
