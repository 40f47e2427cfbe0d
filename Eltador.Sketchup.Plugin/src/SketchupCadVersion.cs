/*
 * Version record for the SketchUp host. The semantic form comes from the base class's three-digit
 * string, and the informational form returns the host's full versioning string unchanged.
 */
namespace Eltador.Sketchup.Plugin;

public record SketchupCadVersion : CadVersion
{
    private readonly string _sketchupSpecificVersioningString;

    public SketchupCadVersion(string versionString, string sketchupVersioningString)
        : base(versionString)
    {
        _sketchupSpecificVersioningString = sketchupVersioningString;
    }

    public override string ToSemanticString()
    {
        return GetThreeDigitString();
    }

    public override string ToInformationalString()
    {
        return _sketchupSpecificVersioningString;
    }
}
