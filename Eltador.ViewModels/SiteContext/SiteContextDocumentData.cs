using Eltador.SiteContext;
using Eltador.SiteContext.MapData;

namespace Eltador.ViewModels.SiteContext;

/// <summary>Where the site context sits relative to the model: metres east, north and up, and a turn in degrees.</summary>
public readonly record struct SiteContextTransformation(double X, double Y, double Z, double Rotation);

/// <summary>What a document stores of its site context.</summary>
public sealed record SiteContextDocumentData(
    GeoLocation Location,
    double AreaSize,
    double AreaRotation,
    double CadModelRotation,
    SiteData Data,
    IReadOnlyList<string> HiddenIds,
    SiteContextTransformation Transformation);
