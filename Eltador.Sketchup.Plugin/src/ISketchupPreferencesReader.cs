/*
 * Contract for getting the current SketchUp material-enhancement preference values.
 */
namespace Eltador.Sketchup.Plugin;

public interface ISketchupPreferencesReader
{
    SketchupAutomaticEnhanceMaterialValues GetSketchupAutomaticEnhanceMaterialValues();
}
