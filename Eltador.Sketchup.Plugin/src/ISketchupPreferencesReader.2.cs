/*
 * Declares reading the host's automatic material enhancement values from its preferences.
 */
namespace Eltador.Sketchup.Plugin
{
    public interface ISketchupPreferencesReader
    {
        SketchupAutomaticEnhanceMaterialValues GetSketchupAutomaticEnhanceMaterialValues();
    }
}
