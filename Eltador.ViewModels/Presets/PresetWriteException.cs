using Eltador.Cad.Documents;

namespace Eltador.ViewModels.Presets;

/// <summary>A preset could not be written to its document.</summary>
public class PresetWriteException(PresetViewModel preset, ICadDocument document, Exception innerException)
    : Exception($"The preset '{preset.Name}' could not be written to '{document.Name}'.", innerException)
{
    public PresetViewModel Preset { get; } = preset;

    public ICadDocument Document { get; } = document;
}
