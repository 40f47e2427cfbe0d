/*
 * Receives the UI framework's log events and drops the Layout area, low levels and two known
 * harmless messages. It fills each message template with the supplied values and writes the result
 * to a per-area log source from the injected provider. Sources are created on first use and cached
 * by area name.
 */
using Avalonia.Logging;
using Chaos.Diagnostics;
using System;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace Chaos.NotificationManager;

public partial class AvaloniaLogger : ILogSink
{
    private ILogSourceProvider _logSourceProvider;

    private readonly ConcurrentDictionary<string, ILogSource> _areaLoggers;

    public AvaloniaLogger(ILogSourceProvider logSourceProvider)
    {
        _logSourceProvider = logSourceProvider;
        _areaLoggers = new ConcurrentDictionary<string, ILogSource>();
    }

    [GeneratedRegex(@"{.*?}", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant)]
    private static partial Regex MessageVariablePattern();

    /// <summary>
    /// Level checks go through the mapping below, so only levels that map above Debug pass, and an
    /// unmapped level throws.
    /// </summary>
    public bool IsEnabled(LogEventLevel level, string area) => area != LogArea.Layout && ToChaosLogLevel(level) > LogLevel.Debug;

    public void Log(LogEventLevel level, string area, object? source, string messageTemplate) => Log(level, area, source, messageTemplate, []);

    // https://avaloniaui.github.io/Diagnostics.html#message-template-format
    // apparently all message template variables are surrounded by { and }
    public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] propertyValues)
    {
        if (IsNullRefSpam(messageTemplate, propertyValues))
            return;

        var message = FormatLogMessage(source, messageTemplate, propertyValues);

        GetLogger(area).Log(ToChaosLogLevel(level), message);
    }

    private static string FormatLogMessage(object? source, string messageTemplate, object?[] propertyValues)
    {
        var i = 0;

        // replace message template variables with their specified values
        var message = MessageVariablePattern().Replace(messageTemplate, _ => $"'{(i < propertyValues.Length ? propertyValues[i++] : null)}'");

        if (source is not null)
            message = FormattableString.Invariant($"{source.GetType().Name} #{source.GetHashCode()}: {message}");

        return message;
    }

    private ILogSource GetLogger(string area)
        => _areaLoggers.GetOrAdd(area.Replace(" ", "."), key => _logSourceProvider.Create("Avalonia " + key));

    private static LogLevel ToChaosLogLevel(LogEventLevel avaloniaLevel)
        => avaloniaLevel switch
        {
            LogEventLevel.Verbose => LogLevel.Trace,
            LogEventLevel.Debug => LogLevel.Debug,
            LogEventLevel.Information => LogLevel.Info,
            LogEventLevel.Warning => LogLevel.Warning,
            LogEventLevel.Error => LogLevel.Error,
            LogEventLevel.Fatal => LogLevel.Critical,
            _ => throw new NotImplementedException()
        };

    private static bool IsNullRefSpam(string messageTemplate, object?[] propertyValues)
    {
        return messageTemplate switch
        {
            // Avalonia issue #15737
            "PlatformImpl is null, couldn't handle input." => true,

            // This appears to be caused by applying the same animation multiple times?
            "An error occurred binding {Property} to {Expression} at {ExpressionErrorPoint}: {Message}"
                => propertyValues.Length > 3 && propertyValues[3] is string s && s is "Value is null.",

            _ => false
        };
    }
}
