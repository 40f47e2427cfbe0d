namespace Eltador.RendererApi;

public partial interface IEltadorApiScope
{
    bool TryGetCaptureApi(out ICaptureApi api);
}
