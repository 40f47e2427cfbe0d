namespace Eltador;

public static partial class ExceptionExtensions
{
    /// <summary>
    /// A message meant for the user: that of the innermost exception that carries one other than the
    /// runtime's generic text, or null when there is none.
    /// </summary>
    public static string? GetUserFriendlyMessage(this Exception exception)
    {
        for (var current = exception; current is not null; current = current.InnerException)
        {
            if (current is AggregateException { InnerExceptions.Count: 1 } aggregate)
            {
                return aggregate.InnerExceptions[0].GetUserFriendlyMessage();
            }
            if (current.InnerException is null && !string.IsNullOrWhiteSpace(current.Message)
                && !current.Message.StartsWith("Exception of type", StringComparison.Ordinal))
            {
                return current.Message;
            }
        }
        return null;
    }
}
