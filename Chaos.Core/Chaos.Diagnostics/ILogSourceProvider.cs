/*
 * Hands out log sources named after a component.
 */
namespace Chaos.Diagnostics;

public interface ILogSourceProvider
{
    ILogSource Create(string name);

    ILogSource<T> Create<T>() => new LogSource<T>(Create(typeof(T).FullName ?? typeof(T).Name));

    private sealed class LogSource<T>(ILogSource inner) : ILogSource<T>
    {
        public string Name => inner.Name;

        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel) => inner.IsEnabled(logLevel);

        public void Log(Microsoft.Extensions.Logging.LogLevel logLevel, Exception? exception, string message) => inner.Log(logLevel, exception, message);
    }
}
