namespace Eltador.RendererApi;

/// <summary>The outcome of a renderer API call.</summary>
public enum EltadorResult
{
    Success,
    Failure,
    NotRunning,
}
