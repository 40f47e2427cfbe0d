namespace Eltador.RendererApi.DataModel;

/// <summary>A room mesh in native buffers: vec3 floats and int indices, sizes in elements.</summary>
public struct BuildingPerformanceGeometryParams
{
    public IntPtr VertexBuffer;
    public int VertexBufferSize;
    public IntPtr IndexBuffer;
    public int IndexBufferSize;
}
