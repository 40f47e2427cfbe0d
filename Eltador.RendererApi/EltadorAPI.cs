using GlmSharp;

namespace Eltador.RendererApi;

/// <summary>The renderer API's camera vocabulary.</summary>
public static partial class EltadorAPI
{
    /// <summary>Which fields of <see cref="CameraParams"/> carry a value.</summary>
    [Flags]
    public enum CameraFlags
    {
        None = 0,
        Position = 1,
        Orientation = 2,
        Projection = 4,
        FieldOfView = 8,
        OrthoWindow = 16,
    }

    public enum ProjectionType
    {
        Perspective,
        ParallelProjection,
    }

    public enum FovType
    {
        Horizontal,
        Vertical,
    }
}

/// <summary>A camera as the renderer takes it.</summary>
public record struct CameraParams
{
    public EltadorAPI.CameraFlags ActiveFields { get; init; }
    public dvec3 Position { get; init; }
    public dquat Orientation { get; init; }
    public EltadorAPI.ProjectionType ProjectionType { get; init; }
    public bool TwoPoint { get; init; }
    /// <summary>In radians.</summary>
    public double FieldOfView { get; init; }
    public EltadorAPI.FovType FovType { get; init; }
    public vec4 OrthoWindow { get; init; }
}
