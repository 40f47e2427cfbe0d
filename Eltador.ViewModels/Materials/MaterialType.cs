namespace Eltador.Cad.Materials;

/// <summary>
/// The kinds of material the renderer knows, one per <see cref="Material"/> class. It lives with the
/// view models, so the plug-in's own MaterialType (of the host) stays unambiguous there.
/// </summary>
public enum MaterialType
{
    Default,
    Carpet,
    Clearcoat,
    Foliage,
    Glass,
    Grass,
    SelfIlluminated,
    Water,
}
