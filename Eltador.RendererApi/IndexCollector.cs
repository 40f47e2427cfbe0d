namespace Eltador.RendererApi.DataModel;

/// <summary>Triangle indices of one part of a mesh, with the part's material and object ids (-1: none).</summary>
public class IndexCollector(int materialId, int objectId)
{
    public int MaterialId { get; } = materialId;

    public int ObjectId { get; } = objectId;

    public List<int> Indices { get; } = new();
}
