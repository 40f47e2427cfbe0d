namespace Eltador.Threading;

/// <summary>Who asked for a call onto the CAD thread.</summary>
public enum DispatchSource
{
    Api,
    EltadorCore,
    ExposedApi,
    Renderer,
    User,
}
