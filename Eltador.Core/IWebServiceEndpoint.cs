namespace Eltador;

/// <summary>
/// The base address of one web service; relative routes are appended to it.
/// </summary>
public interface IWebServiceEndpoint
{
    Uri Uri { get; }
}
