/*
 * Choice made when closing light presets: keep the current preset or switch to CAD defaults.
 */
namespace Eltador.Views.LightManagement;

public enum LightPresetCloseChoice
{
    KeepCurrentPreset,
    SwitchToCadDefaults
}
