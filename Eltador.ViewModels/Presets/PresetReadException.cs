using Eltador.Cad.Documents;

namespace Eltador.ViewModels.Presets;

/// <summary>A preset could not be read from its document.</summary>
public class PresetReadException(PresetViewModel preset, ICadDocument document, Exception innerException)
    : Exception($"The preset '{preset.Name}' could not be read from '{document.Name}'.", innerException)
{
    public PresetViewModel Preset { get; } = preset;

    public ICadDocument Document { get; } = document;
}
