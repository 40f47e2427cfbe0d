namespace Eltador.Core;

/// <summary>
/// A logger that keeps nothing, for programs without a log.
/// </summary>
public class EmptyLogger : ILogger
{
}
