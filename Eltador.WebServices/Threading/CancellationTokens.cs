namespace Eltador.Threading.Tasks;

/// <summary>
/// Joins a caller's cancellation with a time limit.
/// </summary>
public static class CancellationTokens
{
    /// <summary>
    /// A source that is cancelled when the token is, or when the timeout passes;
    /// Timeout.InfiniteTimeSpan sets no limit.
    /// </summary>
    public static CancellationTokenSource WithTimeout(CancellationToken cancellationToken, TimeSpan timeout)
    {
        var source = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        if (timeout != Timeout.InfiniteTimeSpan)
            source.CancelAfter(timeout);
        return source;
    }
}
