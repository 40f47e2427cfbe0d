using System.Text.Json.Nodes;
using Eltador.Cad.EmbeddedData;
using Eltador.Renderer;

namespace Eltador.EltadorSettings;

/// <summary>
/// The visual-settings presets of the renderer's document, kept in its embedded data (one object a
/// preset: the settings' JSON); loading a preset puts its values into the current settings.
/// </summary>
public class VisualSettingsManager(ICadEmbeddedData embeddedData, IRendererActiveDocumentObserver activeDocument, ISettingsDataProvider settingsDataProvider)
{
    private const string PresetScope = "VisualSettingPresets";

    public bool TryGetPresetSettingsById(Guid id, out EltadorSettingsData settings)
    {
        settings = null!;
        if (activeDocument.Source is not { IsClosed: false } document
            || embeddedData.VisualSettingPresets.GetStoredData(document, new DataObjectIdentifier(id, PresetScope)) is not { } stored)
        {
            return false;
        }
        settings = EltadorSettingsData.FromJson(stored.Data);
        return true;
    }

    /// <summary>The presets of the renderer's document, each named by its stored "Name" (its id when it has none).</summary>
    public IReadOnlyList<PresetReference> GetPresets()
    {
        if (activeDocument.Source is not { IsClosed: false } document)
        {
            return [];
        }
        return embeddedData.VisualSettingPresets.GetAllStoredData(document)
            .Where(d => d.Identifier.Scope == PresetScope)
            .Select(d => new PresetReference(d.Identifier.Id, (JsonNode.Parse(d.Data) as JsonObject)?["Name"]?.GetValue<string>() ?? d.Identifier.Id.ToString()))
            .OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    /// <summary>Puts the preset's values into the current settings; false when the document has no such preset.</summary>
    public bool LoadPresetSettings(Guid id)
    {
        if (!TryGetPresetSettingsById(id, out var preset) || settingsDataProvider.CurrentSettingsData is not EltadorSettingsData current)
        {
            return false;
        }
        current.Apply(preset);
        return true;
    }
}
