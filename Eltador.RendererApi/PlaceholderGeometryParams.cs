using System.Runtime.InteropServices;

namespace Eltador.RendererApi.DataModel;

/// <summary>A mesh copied into unmanaged buffers for a native call: vertices as packed floats (x, y, z),
/// the indices of all collectors in one int buffer. Sizes count elements.</summary>
public struct PlaceholderGeometryParams
{
    public IntPtr VertexBuffer;
    public int VertexBufferSize;
    public IntPtr IndexBuffer;
    public int IndexBufferSize;

    /// <summary>Copies the mesh into new buffers; <paramref name="cleanup"/> frees them.</summary>
    public static PlaceholderGeometryParams Allocate(PlaceholderData data, out Action cleanup)
    {
        var vertices = new float[data.Vertices.Count * 3];
        for (var i = 0; i < data.Vertices.Count; i++)
        {
            vertices[i * 3] = data.Vertices[i].x;
            vertices[i * 3 + 1] = data.Vertices[i].y;
            vertices[i * 3 + 2] = data.Vertices[i].z;
        }

        var indices = data.IndexCollectors.SelectMany(c => c.Indices).ToArray();
        var vertexBuffer = Marshal.AllocHGlobal(Math.Max(1, vertices.Length) * sizeof(float));
        var indexBuffer = Marshal.AllocHGlobal(Math.Max(1, indices.Length) * sizeof(int));
        Marshal.Copy(vertices, 0, vertexBuffer, vertices.Length);
        Marshal.Copy(indices, 0, indexBuffer, indices.Length);

        cleanup = () =>
        {
            Marshal.FreeHGlobal(vertexBuffer);
            Marshal.FreeHGlobal(indexBuffer);
        };

        return new PlaceholderGeometryParams
        {
            VertexBuffer = vertexBuffer,
            VertexBufferSize = vertices.Length,
            IndexBuffer = indexBuffer,
            IndexBufferSize = indices.Length,
        };
    }
}
