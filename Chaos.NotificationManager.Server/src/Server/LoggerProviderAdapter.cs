/*
 * Routes Microsoft.Extensions.Logging output into the product's logging. Each category name gets
 * its own log source, enabled checks are delegated to it, and entries are formatted to text at log
 * time.
 */
using Chaos.Diagnostics;

using Microsoft.Extensions.Logging;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Chaos.NotificationManager.Server;

public sealed class LoggerProviderAdapter(ILogSourceProvider logSourceProvider)
    : ILoggerProvider
{
    public ILogger CreateLogger(string name) => new LoggerAdapter(logSourceProvider.Create(name));
    public void Dispose() { }

    private class LoggerAdapter(ILogSource logSource) : ILogger
    {
        public bool IsEnabled(LogLevel logLevel) => logSource.IsEnabled(logLevel);
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            => logSource.Log(logLevel, exception, formatter(state, exception));
        /// <summary>
        /// Scopes are not supported and return null.
        /// </summary>
        public IDisposable? BeginScope<TState>(TState state) => null;
    }
}
