namespace Eltador.ViewModels.Materials.Textures;

/// <summary>How a texture's placement is given: in metres on the face, or relative to the host's mapping.</summary>
public enum TransformationStyle
{
    Metric,
    Relative,
}

/// <summary>Where a texture's coordinates come from.</summary>
public enum TextureCoordinateSystem
{
    Object,
    WorldPlane,
    WorldBox,
}
