using Eltador.RendererApi;

namespace Eltador.Renderer;

/// <summary>A renderer call answered with an error code.</summary>
public partial class EltadorRendererException(EltadorResult errorCode, string message) : Exception(message)
{
    public EltadorResult ErrorCode { get; } = errorCode;
}
