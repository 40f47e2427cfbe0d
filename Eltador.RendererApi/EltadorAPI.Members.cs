namespace Eltador.RendererApi;

public static partial class EltadorAPI
{
    /// <summary>The renderer's progress callback: how far an operation is, 0..1.</summary>
    public delegate void EltadorCallbackProcProgress(float progress);
}
