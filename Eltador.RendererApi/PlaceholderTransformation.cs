namespace Eltador.RendererApi.DataModel;

/// <summary>Places a mesh: translation (3 floats) and rotation-scale (9 floats, column-major).</summary>
public class PlaceholderTransformation
{
    public float[] Translation { get; set; } = new float[3];

    public float[] RotationScale { get; set; } = [1, 0, 0, 0, 1, 0, 0, 0, 1];
}
