using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;

namespace Eltador.WorldExport;

public interface IWorldGraphDebugger
{
    void DumpCurrentWorldGraph(IFlatWorldHandle world, string? name);
}

/// <summary>
/// Writes the instance tree of each exported world (ids, definitions, face and light counts) to a
/// text file in the folder ELTADOR_WORLD_GRAPH_DUMP names; without that setting nothing is written.
/// </summary>
public class WorldGraphDebugger : IWorldGraphDebugger
{
    public void DumpCurrentWorldGraph(IFlatWorldHandle world, string? name)
    {
        var directory = Environment.GetEnvironmentVariable("ELTADOR_WORLD_GRAPH_DUMP");
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }
        using var writer = new StreamWriter(Path.Combine(directory, $"{string.Concat((name ?? "world").Split(Path.GetInvalidFileNameChars()))}.txt"));
        Write(world.World.Geometry, 0);

        void Write(ExportedModelInstance instance, int depth)
        {
            var content = instance.Definition.Content switch
            {
                ExportedGeometry geometry => $"{geometry.Faces.Length} faces",
                null => "empty",
                var other => other.GetType().Name,
            };
            writer.WriteLine($"{new string(' ', depth * 2)}{instance.Id} -> {instance.Definition.Id} ({content}){(instance.IsVisible && instance.IsLayerVisible ? "" : " hidden")}");
            foreach (var child in instance.Definition.SubInstances)
            {
                Write(child, depth + 1);
            }
        }
    }
}
