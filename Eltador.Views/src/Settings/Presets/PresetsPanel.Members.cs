/*
 * Gives PresetsPanel a get-only view model, assignable only during construction.
 */
using Eltador.ViewModels.Presets;

namespace Eltador.Views.Settings.Presets
{
    public partial class PresetsPanel
    {
        private PresetsPanelViewModel ViewModel { get; }
    }
}
