/*
 * Product whose enum name fills request paths, for example installers/Revit/latest.
 */
namespace Eltador.Versioning.Dto
{
    public enum Target
    {
        Revit,
        Sketchup,
        Rhino,
        Archicad,
        Vectorworks,
        Website
    }
}
