namespace Eltador.RendererApi;

/// <summary>Access to the running renderer's APIs while the scope is open.</summary>
public partial interface IEltadorApiScope : IDisposable
{
    IHardwareApi GetHardwareApi();

    bool TryGetKeyboardInputApi(out IKeyboardInputApi api);
}
