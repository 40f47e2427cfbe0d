namespace Eltador.RendererApi;

public partial interface IHardwareApi
{
    /// <summary>The graphics cards and the index of the one the renderer uses.</summary>
    EltadorResult GetGpuInformation(out GpuInformation[] gpus, out int activeGpuIndex);
}
