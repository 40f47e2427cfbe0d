namespace Eltador;

/// <summary>
/// Where the product's components write their log.
/// </summary>
public interface ILogger
{
}
