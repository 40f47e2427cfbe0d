namespace Eltador.RendererApi;

/// <summary>A graphics card the renderer can use.</summary>
public record GpuInformation(string Model, string Vendor);
