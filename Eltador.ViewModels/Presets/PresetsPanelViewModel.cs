/*
 * Keeps the visual-settings presets of the active renderer document in its embedded data. Each
 * preset stores its settings JSON under its own id in one scope. A separate index record, at
 * Guid.Empty in a second scope, stores the active id and the ordered names. Most operations first
 * write the document and then update the in-memory list and the index. Failures are wrapped into
 * PresetReadException or PresetWriteException. Load runs again whenever the active document
 * changes. A guard flag keeps the settings that activation loads from being written back into the
 * preset during the load.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Collections;
using Eltador.EltadorSettings;
using Eltador.Localization;
using Eltador.Renderer;

namespace Eltador.ViewModels.Presets;

/// <summary>
/// The visual-settings presets of the renderer's document. Each preset keeps the visual settings
/// (<see cref="SettingsGroups.Visual"/>) in the document's embedded data; their names and the active
/// one are kept in an index beside them. The active preset follows every change of the visual
/// settings; activating another puts its values into the current settings.
/// </summary>
public class PresetsPanelViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// The extension of the files that SavePresetToFileAsync writes and ImportPresetAsync reads by
    /// default.
    /// </summary>
    public const string PresetExtension = ".json";

    /// <summary>
    /// Scope of the records holding each preset's settings, keyed by preset id.
    /// </summary>
    private const string PresetScope = "VisualSettingPresets";
    /// <summary>
    /// Scope of the single index record, stored under Guid.Empty.
    /// </summary>
    private const string IndexScope = "VisualSettingPresetIndex";

    private readonly ICadEmbeddedData _embeddedData;
    private readonly IRendererActiveDocumentObserver _activeDocument;
    private readonly EltadorSettingsData _settingsData;
    private readonly VisualSettingsManager _visualSettingsManager;
    private readonly ObservableCollection<PresetViewModel> _presets = [];
    private PresetViewModel? _selectedPreset;
    private Guid _activeId;
    /// <summary>
    /// The number of open modification operations, such as renames. It never drops below zero.
    /// </summary>
    private int _modificationOperations;
    /// <summary>
    /// True only while Apply loads a preset into the current settings, so OnSettingChanged ignores
    /// the changes that load causes.
    /// </summary>
    private bool _isApplying;

    public PresetsPanelViewModel(ICadEmbeddedData embeddedData, IRendererActiveDocumentObserver activeDocument, ISettingsDataProvider settingsDataProvider,
        VisualSettingsManager visualSettingsManager)
    {
        _embeddedData = embeddedData;
        _activeDocument = activeDocument;
        // The cast gives access to ToJson, which serializes a group of settings as JSON.
        _settingsData = (EltadorSettingsData)settingsDataProvider.CurrentSettingsData;
        _visualSettingsManager = visualSettingsManager;
        // Presets is a filterable view over the list. TotalPresetCount counts the underlying list,
        // not what the filter shows.
        Presets = new FilteredObservableCollectionView<PresetViewModel>(_presets);
        _presets.CollectionChanged += (_, _) => RaisePropertyChanged(nameof(TotalPresetCount));
        _settingsData.SettingChanged += OnSettingChanged;
        _activeDocument.PropertyChanged += OnActiveDocumentChanged;
        // Load runs after both subscriptions are in place.
        Load();
    }

    public FilteredObservableCollectionView<PresetViewModel> Presets { get; }

    public int TotalPresetCount => _presets.Count;

    public PresetViewModel? SelectedPreset
    {
        get => _selectedPreset;
        set => SetProperty(ref _selectedPreset, value);
    }

    public bool CanCreateNewPreset => Document is not null;

    public bool PresetModificationOperationInProgress => _modificationOperations > 0;

    /// <summary>
    /// Presets are available only for an open document that supports embedded data. Otherwise this
    /// is null and the operations that need a document throw.
    /// </summary>
    private ICadDocument? Document => _activeDocument.Source is { IsClosed: false, SupportsEmbeddedData: true } document ? document : null;

    public void BeginPresetModificationOperation() => ChangeModificationOperations(1);

    public void EndPresetModificationOperation() => ChangeModificationOperations(-1);

    /// <summary>The first "Preset n" no preset is named yet.</summary>
    public string GetNextValidPresetName()
    {
        // Tries "Preset 1", then "Preset 2" and so on, and returns the first one that is free.
        for (var i = 1; ; i++)
        {
            var name = string.Format(VisualSettings.Preset_DefaultName, i);
            if (!IsNameTaken(name, Guid.Empty))
            {
                return name;
            }
        }
    }

    /// <summary>
    /// Stored names are trimmed, and the comparison ignores case under the current culture. Callers
    /// pass Guid.Empty to compare against every preset, and a preset's own id when checking its own
    /// name.
    /// </summary>
    public bool IsNameTaken(string name, Guid exceptId) =>
        _presets.Any(p => p.Id != exceptId && string.Equals(p.Name.Trim(), name, StringComparison.CurrentCultureIgnoreCase));

    /// <summary>Makes the selected preset the active one and puts its values into the current settings.</summary>
    public async Task UpdateActivePresetAsync()
    {
        if (SelectedPreset is not { } preset || Document is not { } document)
        {
            return;
        }
        _activeId = preset.Id;
        // The index is written before the values are applied, so the document records the new
        // active preset even if Apply then throws.
        await WriteIndexAsync(document, preset).ConfigureAwait(true);
        Apply(preset, document);
    }

    /// <summary>A new preset holding the current visual settings; it becomes the active one.</summary>
    public async Task CreateNewPresetAsync(string name)
    {
        var document = RequireDocument();
        var preset = NewPreset(Guid.NewGuid(), name.Trim());
        // The settings are written before the preset joins the list, so a failed write leaves the
        // list unchanged.
        await WritePresetAsync(document, preset, _settingsData.ToJson(SettingsGroups.Visual)).ConfigureAwait(true);
        _presets.Add(preset);
        SelectedPreset = preset;
        _activeId = preset.Id;
        await WriteIndexAsync(document, preset).ConfigureAwait(true);
    }

    public async Task<PresetViewModel> DuplicatePresetAsync(Guid id)
    {
        var document = RequireDocument();
        var source = Find(id);
        var copy = NewPreset(Guid.NewGuid(), UniqueName(source.Name));
        // The copy's settings are read from the document's stored record of the source, not from
        // the current settings.
        await WritePresetAsync(document, copy, ReadPreset(document, source)).ConfigureAwait(true);
        // The copy goes just after its source in the list. It does not become selected or active.
        _presets.Insert(_presets.IndexOf(source) + 1, copy);
        await WriteIndexAsync(document, copy).ConfigureAwait(true);
        return copy;
    }

    public async Task RenamePresetAsync(Guid id, string name)
    {
        var document = RequireDocument();
        var preset = Find(id);
        // Sets both the saved and the displayed name, so a later Reset keeps this name.
        preset.SetStoredName(name.Trim());
        await WriteIndexAsync(document, preset).ConfigureAwait(false);
    }

    /// <summary>The preset takes the settings' defaults (and so do the current settings, if it is the active one).</summary>
    public async Task ResetPresetToDefaultAsync(Guid id)
    {
        var document = RequireDocument();
        var preset = Find(id);
        // Writes the defaults of the visual group into the preset. The current settings change
        // only when this preset is the active one.
        await WritePresetAsync(document, preset, _settingsData.ToJson(SettingsGroups.Visual, defaults: true)).ConfigureAwait(true);
        if (preset.Id == _activeId)
        {
            Apply(preset, document);
        }
    }

    /// <summary>Deletes the preset; the last one stays. Deleting the active preset activates the first one left.</summary>
    public async Task DeletePresetAsync(Guid id)
    {
        var document = RequireDocument();
        // Returns without doing anything when only one preset is left or the id is unknown.
        if (_presets.Count <= 1 || _presets.FirstOrDefault(p => p.Id == id) is not { } preset)
        {
            return;
        }
        try
        {
            await _embeddedData.VisualSettingPresets.ExecuteOperationsAsync(document,
                [new DeleteEmbeddedDataOperation(new DataObjectIdentifier(id, PresetScope))]).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            throw new PresetWriteException(preset, document, ex);
        }
        _presets.Remove(preset);
        if (preset.Id == _activeId)
        {
            // After the removal the list still has at least one entry, so the first remaining
            // preset becomes selected and active.
            SelectedPreset = _presets[0];
            _activeId = _presets[0].Id;
            Apply(_presets[0], document);
        }
        // The index written here no longer lists the deleted preset. The deleted preset is passed
        // only to name it in a write error.
        await WriteIndexAsync(document, preset).ConfigureAwait(true);
    }

    /// <summary>Writes the preset to a file: its name and its settings.</summary>
    public async Task SavePresetToFileAsync(Guid id, string? path)
    {
        var document = RequireDocument();
        var preset = Find(id);
        // The file holds {"Name": …, "Settings": …}, the same layout ImportPresetAsync reads from
        // JSON.
        var file = new JsonObject { ["Name"] = preset.Name, ["Settings"] = JsonNode.Parse(ReadPreset(document, preset)) };
        await File.WriteAllTextAsync(path ?? throw new IOException(VisualSettings.PresetImport_ErrorOccurred_Body), file.ToJsonString()).ConfigureAwait(true);
    }

    /// <summary>
    /// A new preset from a file: a preset file (JSON: name and settings) or legacy settings (XML: one
    /// element a setting, holding its value). Only visual settings are taken.
    /// </summary>
    public async Task ImportPresetAsync(string? path)
    {
        var document = RequireDocument();
        if (path is null)
        {
            throw new IOException(VisualSettings.PresetImport_ErrorOccurred_Body);
        }
        var text = await File.ReadAllTextAsync(path).ConfigureAwait(true);
        var settings = new JsonObject();
        string name;
        if (string.Equals(Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
        {
            name = Path.GetFileNameWithoutExtension(path);
            // Each child of the XML root becomes a setting named by its local name. An empty
            // document gives no settings.
            foreach (var element in XDocument.Parse(text).Root?.Elements() ?? [])
            {
                // The text is parsed as JSON where possible: "1.5" becomes a number, while "Clear"
                // fails to parse and is kept as a string.
                settings[element.Name.LocalName] = ParseLegacyValue(element.Value);
            }
        }
        else
        {
            // A JSON root that is not an object counts as a bad file. Without Name, the file name
            // is used.
            var root = JsonNode.Parse(text) as JsonObject ?? throw new IOException(VisualSettings.PresetImport_ErrorOccurred_Body);
            name = root["Name"]?.GetValue<string>() ?? Path.GetFileNameWithoutExtension(path);
            foreach (var (key, value) in root["Settings"] as JsonObject ?? [])
            {
                // DeepClone is needed because a JsonNode can have only one parent, and the value
                // still belongs to root.
                settings[key] = value?.DeepClone();
            }
        }
        var visual = new JsonObject();
        foreach (var type in SettingsGroups.Visual)
        {
            // Only keys named after a type in the visual group are kept. Any other settings in the
            // file are dropped.
            if (settings[type.Name] is { } value)
            {
                visual[type.Name] = value.DeepClone();
            }
        }
        // An imported name that is already taken gets a number added. The new preset is not made
        // active.
        var preset = NewPreset(Guid.NewGuid(), UniqueName(name));
        await WritePresetAsync(document, preset, visual.ToJsonString()).ConfigureAwait(true);
        _presets.Add(preset);
        await WriteIndexAsync(document, preset).ConfigureAwait(true);
    }

    public void Dispose()
    {
        _settingsData.SettingChanged -= OnSettingChanged;
        _activeDocument.PropertyChanged -= OnActiveDocumentChanged;
    }

    private static JsonNode? ParseLegacyValue(string value)
    {
        try
        {
            return JsonNode.Parse(value);
        }
        catch (JsonException)
        {
            return JsonValue.Create(value);
        }
    }

    private void ChangeModificationOperations(int change)
    {
        // Clamped at zero, so an extra End call cannot make the counter negative.
        _modificationOperations = Math.Max(0, _modificationOperations + change);
        RaisePropertyChanged(nameof(PresetModificationOperationInProgress));
        foreach (var preset in _presets)
        {
            // Each preset's EditingIsEnabled reads this counter, so every one of them must be
            // notified.
            preset.RaiseEditingIsEnabledChanged();
        }
    }

    private PresetViewModel NewPreset(Guid id, string name)
    {
        var preset = new PresetViewModel(id, this);
        preset.SetStoredName(name);
        return preset;
    }

    private PresetViewModel Find(Guid id) =>
        _presets.FirstOrDefault(p => p.Id == id) ?? throw new IOException(string.Format(VisualSettings.Preset_ReadError_Body, id, Document?.Name));

    private ICadDocument RequireDocument() => Document ?? throw new IOException(VisualSettings.Preset_NoDocument_Error);

    private string UniqueName(string name)
    {
        var candidate = name;
        for (var i = 2; IsNameTaken(candidate, Guid.Empty); i++)
        {
            // The number is always added to the original name: if "Sky" and "Sky (2)" are taken,
            // the result is "Sky (3)", never "Sky (2) (2)".
            candidate = $"{name} ({i})";
        }
        return candidate;
    }

    /// <summary>Reads the presets of the active document, or makes the first one of the current settings.</summary>
    private void Load()
    {
        _presets.Clear();
        SelectedPreset = null;
        if (Document is not { } document)
        {
            RaisePropertyChanged(nameof(CanCreateNewPreset));
            return;
        }
        // No stored index, or one that deserializes to null, gives no entries. The code below then
        // creates a first preset.
        var index = _embeddedData.VisualSettingPresets.GetStoredData(document, new DataObjectIdentifier(Guid.Empty, IndexScope)) is { } stored
            ? JsonSerializer.Deserialize<PresetIndex>(stored.Data)
            : null;
        foreach (var entry in index?.Presets ?? [])
        {
            _presets.Add(NewPreset(entry.Id, entry.Name));
        }
        if (_presets.Count == 0)
        {
            var first = NewPreset(Guid.NewGuid(), GetNextValidPresetName());
            _presets.Add(first);
            index = new PresetIndex(first.Id, []);
            // The first preset's settings are written from the current settings, then the index
            // after that write. Load does not wait for either.
            _ = WritePresetAsync(document, first, _settingsData.ToJson(SettingsGroups.Visual)).ContinueWith(_ => WriteIndexAsync(document, first));
        }
        // The index cannot be null here: with no entries the list was empty and the branch above
        // set it. An active id that no longer exists falls back to the first preset.
        _activeId = _presets.Any(p => p.Id == index!.Active) ? index!.Active : _presets[0].Id;
        SelectedPreset = _presets.First(p => p.Id == _activeId);
        RaisePropertyChanged(nameof(CanCreateNewPreset));
    }

    private void Apply(PresetViewModel preset, ICadDocument document)
    {
        _isApplying = true;
        try
        {
            // The settings manager loads by preset id. A false result is turned into a read error
            // that names the preset and the document.
            if (!_visualSettingsManager.LoadPresetSettings(preset.Id))
            {
                throw new PresetReadException(preset, document, new IOException(string.Format(VisualSettings.Preset_ReadError_Body, preset.Name, document.Name)));
            }
        }
        finally
        {
            _isApplying = false;
        }
    }

    private string ReadPreset(ICadDocument document, PresetViewModel preset)
    {
        try
        {
            // A missing record becomes an IOException, which the catch below wraps. A
            // PresetReadException passes through without being wrapped again.
            return _embeddedData.VisualSettingPresets.GetStoredData(document, new DataObjectIdentifier(preset.Id, PresetScope))?.Data
                ?? throw new IOException(string.Format(VisualSettings.Preset_ReadError_Body, preset.Name, document.Name));
        }
        catch (Exception ex) when (ex is not PresetReadException)
        {
            throw new PresetReadException(preset, document, ex);
        }
    }

    private async Task WritePresetAsync(ICadDocument document, PresetViewModel preset, string settingsJson)
    {
        try
        {
            await _embeddedData.VisualSettingPresets.ExecuteOperationsAsync(document,
                [new SetEmbeddedDataOperation(new DataObject(new DataObjectIdentifier(preset.Id, PresetScope), settingsJson))]).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            throw new PresetWriteException(preset, document, ex);
        }
    }

    private async Task WriteIndexAsync(ICadDocument document, PresetViewModel changed)
    {
        // The index stores the active id and every preset's id and name in list order. The changed
        // preset is used only for the error.
        var index = new PresetIndex(_activeId, _presets.Select(p => new PresetIndexEntry(p.Id, p.Name)).ToList());
        try
        {
            await _embeddedData.VisualSettingPresets.ExecuteOperationsAsync(document,
                [new SetEmbeddedDataOperation(new DataObject(new DataObjectIdentifier(Guid.Empty, IndexScope), JsonSerializer.Serialize(index)))]).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            throw new PresetWriteException(changed, document, ex);
        }
    }

    /// <summary>A visual setting changed: the active preset keeps the new values.</summary>
    private void OnSettingChanged(object? sender, SettingChangedEventArgs e)
    {
        // Skipped while a preset is being applied, for settings outside the visual group, without
        // a usable document, or when no preset matches the active id.
        if (_isApplying || !SettingsGroups.Visual.Contains(e.SettingType) || Document is not { } document
            || _presets.FirstOrDefault(p => p.Id == _activeId) is not { } active)
        {
            return;
        }
        // The whole visual group is written again on each change. The write is not awaited.
        _ = WritePresetAsync(document, active, _settingsData.ToJson(SettingsGroups.Visual));
    }

    private void OnActiveDocumentChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A null property name means all properties changed, so the presets are reloaded then as
        // well.
        if (e.PropertyName is nameof(IRendererActiveDocumentObserver.Source) or nameof(IRendererActiveDocumentObserver.IsSourceAccessible) or null)
        {
            Load();
        }
    }

    private sealed record PresetIndex(Guid Active, List<PresetIndexEntry> Presets);

    private sealed record PresetIndexEntry(Guid Id, string Name);
}
