namespace Eltador.RendererApi;

/// <summary>The running renderer.</summary>
public interface IEltadorInstance
{
    string GetVersion();
}
