using System.Text.Json;
using Eltador.Core.Logging;

namespace Eltador.Settings.Logger;

/// <summary>A logger that writes an object's content as JSON.</summary>
public interface IJsonSerializeLogger
{
    void LogJsonAsContent(string title, object content);
}

public static class JsonSerializeLoggerExtensions
{
    extension(ILogger logger)
    {
        /// <summary>Whether debug messages are wanted: every logger of the product takes them.</summary>
        public bool IsDebugEnabled => true;

        /// <summary>The logger's JSON form: writes the content as a debug message.</summary>
        public IJsonSerializeLogger? GetJsonLogger() => logger as IJsonSerializeLogger ?? new JsonLogger(logger);
    }

    private sealed class JsonLogger(ILogger logger) : IJsonSerializeLogger
    {
        public void LogJsonAsContent(string title, object content) =>
            logger.LogDebug($"{title}: {JsonSerializer.Serialize(content, content.GetType())}");
    }
}
