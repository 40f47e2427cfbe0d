/*
 * Exceptions logged with a message template: each {Name} of the template takes the next argument.
 */
using System.Text.RegularExpressions;

namespace Eltador.Core.Logging;

public static partial class LoggerTemplateExtensions
{
    public static void Error(this ILogger logger, Exception exception, string messageTemplate, params object?[] arguments)
    {
        var index = 0;
        var message = Placeholder().Replace(messageTemplate, match => index < arguments.Length ? arguments[index++]?.ToString() ?? "null" : match.Value);
        logger.LogException(exception, message, LogLevel.Error);
    }

    [GeneratedRegex(@"\{[A-Za-z0-9_@]+\}")]
    private static partial Regex Placeholder();
}
