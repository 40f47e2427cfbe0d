namespace Eltador.ViewModels.LightManagement;

/// <summary>
/// The kind of a light. The views name the kinds two ways (the icon names end in "Light"); both
/// names of a kind are the same value.
/// </summary>
public enum LightType
{
    Point,
    Spot,
    Ies,
    Line,
    Rectangular,
    Disk,
    SelfIlluminated,
    Complex,
    /// <summary>A light of no fixed kind, described by its shape and distribution.</summary>
    Custom,

    PointLight = Point,
    SpotLight = Spot,
    IesLight = Ies,
    LinearLight = Line,
    RectangularLight = Rectangular,
    SelfIlluminatingLight = SelfIlluminated,
    ComplexLight = Complex,
}

/// <summary>The shape of a light's source.</summary>
public enum LightShape
{
    Point,
    Line,
    Rect,
    Circle,
}

/// <summary>How a light spreads its light.</summary>
public enum LightDistribution
{
    Spherical,
    Hemispherical,
    Spot,
    PhotometricWeb,
}
