using System.ComponentModel;
using System.Text.Json;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Renderer;
using GlmSharp;

namespace Eltador.ViewModels.LightManagement;

/// <summary>
/// One light as the renderer shows it: its values from the CAD, or a preset's values for it. Sizes
/// are metres, the beam angle radians; the intensity is candela, or lumen for area lights.
/// </summary>
public record LightState(
    string Id,
    string Name,
    LightType Type,
    bool IsVisible,
    vec4 Color,
    double Intensity,
    double? Radius = null,
    double? Width = null,
    double? Length = null,
    double? Angle = null);

/// <summary>A named set of light values that replaces the CAD's values of the lights it holds.</summary>
public class LightPreset(string name, Guid? id = null)
{
    /// <summary>The preset's key in the document's light presets.</summary>
    public Guid Id { get; } = id ?? Guid.NewGuid();

    public string Name { get; set; } = name;

    /// <summary>The preset's values, by light id; a light without an entry keeps its CAD values.</summary>
    public Dictionary<string, LightState> Lights { get; } = new();
}

/// <summary>The lights of the document in the renderer, and the presets applied to them.</summary>
public interface ILightManagement
{
    /// <summary>The lights with the CAD's values.</summary>
    IReadOnlyList<LightState> CadDefaults { get; }

    IReadOnlyList<LightPreset> Presets { get; }

    /// <summary>The preset the renderer shows, null while it shows the CAD's values.</summary>
    LightPreset? ActivePreset { get; }

    /// <summary>The lights with the active preset's values.</summary>
    IReadOnlyList<LightState> CurrentLights { get; }

    /// <summary>Raised when the lights, the presets or the active preset change.</summary>
    event EventHandler? Changed;

    /// <summary>Shows the CAD's values again.</summary>
    void ApplyDefaults();

    void ApplyPreset(LightPreset preset);

    /// <summary>Adds a preset (a copy of <paramref name="copyOf"/>'s values, or none).</summary>
    LightPreset AddPreset(string name, LightPreset? copyOf = null);

    void RenamePreset(LightPreset preset, string name);

    /// <summary>Drops the preset's values: its lights get the CAD's values again.</summary>
    void ResetPreset(LightPreset preset);

    void DeletePreset(LightPreset preset);

    /// <summary>Writes the lights' new values into the active preset.</summary>
    void SetLights(IEnumerable<LightState> lights);
}

/// <summary>
/// The lights of the scene's world (the lights of the exported CAD document) with the presets the
/// user made for them. The presets live in the renderer's document (its embedded light presets: an
/// index of their names and the active one, and each preset's light values), read again when another
/// document is shown. The world the scene hands the renderer carries the active preset's values: a
/// world the scene is given is kept as the CAD's, and the scene gets it back with those values.
/// </summary>
public class SceneLightManagement : ILightManagement
{
    private const string PresetScope = "LightPresets";
    private const string IndexScope = "LightPresetIndex";

    private static readonly vec4 White = new(1, 1, 1, 1);
    private static readonly JsonSerializerOptions Options = new() { IncludeFields = true };
    private static readonly DataObjectIdentifier IndexId = new(Guid.Empty, IndexScope);

    private readonly EltadorScene _scene;
    private readonly ICadEmbeddedData _embeddedData;
    private readonly IRendererActiveDocumentObserver _activeDocument;
    private readonly List<LightPreset> _presets = new();
    private readonly object _lock = new();
    private IFlatWorldHandle? _cadWorld;
    private IFlatWorldHandle? _handedWorld;

    public SceneLightManagement(EltadorScene scene, ICadEmbeddedData embeddedData, IRendererActiveDocumentObserver activeDocument)
    {
        _scene = scene;
        _embeddedData = embeddedData;
        _activeDocument = activeDocument;
        _cadWorld = _handedWorld = scene.FlatWorldHandle;
        scene.PropertyChanged += OnSceneChanged;
        activeDocument.PropertyChanged += OnActiveDocumentChanged;
        Load();
        HandWorld();
    }

    public event EventHandler? Changed;

    public IReadOnlyList<LightState> CadDefaults =>
        _cadWorld?.World.Geometry is { } root ? ReadLights(root).ToList() : [];

    public IReadOnlyList<LightPreset> Presets
    {
        get { lock (_lock) { return _presets.ToList(); } }
    }

    public LightPreset? ActivePreset { get; private set; }

    public IReadOnlyList<LightState> CurrentLights
    {
        get
        {
            var preset = ActivePreset;
            lock (_lock)
            {
                return CadDefaults.Select(l => preset is not null && preset.Lights.TryGetValue(l.Id, out var p) ? p : l).ToList();
            }
        }
    }

    private ICadDocument? Document => _activeDocument.Source is { IsClosed: false, SupportsEmbeddedData: true } document ? document : null;

    public void ApplyDefaults()
    {
        ActivePreset = null;
        Store(IndexOperation());
        OnChanged();
    }

    public void ApplyPreset(LightPreset preset)
    {
        ActivePreset = preset;
        Store(IndexOperation());
        OnChanged();
    }

    public LightPreset AddPreset(string name, LightPreset? copyOf = null)
    {
        var preset = new LightPreset(name);
        lock (_lock)
        {
            if (copyOf is not null)
            {
                foreach (var (id, light) in copyOf.Lights)
                {
                    preset.Lights[id] = light;
                }
            }
            _presets.Add(preset);
        }
        Store(PresetOperation(preset), IndexOperation());
        OnChanged();
        return preset;
    }

    public void RenamePreset(LightPreset preset, string name)
    {
        preset.Name = name;
        Store(IndexOperation());
        OnChanged();
    }

    public void ResetPreset(LightPreset preset)
    {
        lock (_lock)
        {
            preset.Lights.Clear();
        }
        Store(PresetOperation(preset));
        OnChanged();
    }

    public void DeletePreset(LightPreset preset)
    {
        lock (_lock)
        {
            _presets.Remove(preset);
        }
        if (ActivePreset == preset)
        {
            ActivePreset = null;
        }
        Store(new DeleteEmbeddedDataOperation(new DataObjectIdentifier(preset.Id, PresetScope)), IndexOperation());
        OnChanged();
    }

    public void SetLights(IEnumerable<LightState> lights)
    {
        var preset = ActivePreset ?? throw new InvalidOperationException("The CAD's light values can't be changed here: select a preset first.");
        lock (_lock)
        {
            foreach (var light in lights)
            {
                preset.Lights[light.Id] = light;
            }
        }
        Store(PresetOperation(preset));
        OnChanged();
    }

    private void OnChanged()
    {
        HandWorld();
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Gives the scene the CAD's world with the active preset's values in its lights.</summary>
    private void HandWorld()
    {
        lock (_lock)
        {
            var preset = ActivePreset;
            _handedWorld = _cadWorld is null || preset is not { Lights.Count: > 0 }
                ? _cadWorld
                : new FlatWorldHandle(_cadWorld.World with { Geometry = WithPresetValues(_cadWorld.World.Geometry, preset) }, _cadWorld.Context);
            _scene.FlatWorldHandle = _handedWorld;
        }
    }

    /// <summary>A world the scene is given (not the one handed here) is the CAD's: it gets the preset's values.</summary>
    private void OnSceneChanged(object? sender, PropertyChangedEventArgs e)
    {
        var world = _scene.FlatWorldHandle;
        lock (_lock)
        {
            if (e.PropertyName != nameof(EltadorScene.FlatWorldHandle) || world == _handedWorld)
            {
                return;
            }
            _cadWorld = world;
            HandWorld();
        }
    }

    private void OnActiveDocumentChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(IRendererActiveDocumentObserver.Source) or nameof(IRendererActiveDocumentObserver.IsSourceAccessible) or null)
        {
            Load();
            HandWorld();
        }
    }

    /// <summary>Reads the presets of the renderer's document and its active one (none without a document).</summary>
    private void Load()
    {
        var document = Document;
        var index = document is not null && _embeddedData.LightPresets.GetStoredData(document, IndexId) is { } stored
            ? JsonSerializer.Deserialize<PresetIndex>(stored.Data)
            : null;
        var presets = new List<LightPreset>();
        foreach (var entry in index?.Presets ?? [])
        {
            var preset = new LightPreset(entry.Name, entry.Id);
            var values = _embeddedData.LightPresets.GetStoredData(document!, new DataObjectIdentifier(entry.Id, PresetScope));
            foreach (var light in values is null ? [] : JsonSerializer.Deserialize<LightState[]>(values.Data, Options) ?? [])
            {
                preset.Lights[light.Id] = light;
            }
            presets.Add(preset);
        }
        lock (_lock)
        {
            _presets.Clear();
            _presets.AddRange(presets);
            ActivePreset = presets.FirstOrDefault(p => p.Id == index?.Active);
        }
    }

    private CadEmbeddedDataOperation PresetOperation(LightPreset preset)
    {
        lock (_lock)
        {
            return new SetEmbeddedDataOperation(new DataObject(new DataObjectIdentifier(preset.Id, PresetScope),
                JsonSerializer.Serialize(preset.Lights.Values.ToArray(), Options)));
        }
    }

    private CadEmbeddedDataOperation IndexOperation()
    {
        lock (_lock)
        {
            var index = new PresetIndex(ActivePreset?.Id, _presets.Select(p => new PresetIndexEntry(p.Id, p.Name)).ToList());
            return new SetEmbeddedDataOperation(new DataObject(IndexId, JsonSerializer.Serialize(index)));
        }
    }

    /// <summary>Writes the change into the renderer's document; without one the presets stay for the session.</summary>
    private void Store(params CadEmbeddedDataOperation[] operations)
    {
        if (Document is { } document)
        {
            _ = _embeddedData.LightPresets.ExecuteOperationsAsync(document, operations);
        }
    }

    private static string IdOf(ExportedModelInstance instance)
    {
        var persistentId = string.Join("/", instance.PersistentId);
        return persistentId.Length > 0 ? persistentId : instance.Id.ToString()!;
    }

    /// <summary>The instance with the preset's values in its lights and those below it.</summary>
    private static ExportedModelInstance WithPresetValues(ExportedModelInstance instance, LightPreset preset)
    {
        if (instance.Definition?.Content is ExportedLight light && preset.Lights.TryGetValue(IdOf(instance), out var state))
        {
            var content = (light with { Name = state.Name, Intensity = state.Intensity }) switch
            {
                ExportedPointLight point => point with { LightSourceRadius = state.Radius ?? point.LightSourceRadius },
                ExportedDiskLight disk => disk with { LightSourceRadius = state.Radius ?? disk.LightSourceRadius },
                ExportedSpotLight spot => spot with { BeamAngle = state.Angle ?? spot.BeamAngle },
                ExportedLinearLight linear => linear with { Length = state.Length ?? linear.Length },
                ExportedRectangularLight rectangle => rectangle with { Length = state.Length ?? rectangle.Length, Width = state.Width ?? rectangle.Width },
                var other => other,
            };
            return instance with
            {
                IsVisible = state.IsVisible,
                IsLayerVisible = instance.IsLayerVisible || state.IsVisible,
                Definition = instance.Definition with { Content = content },
            };
        }
        return instance.Definition is { SubInstances.Length: > 0 } definition
            ? instance with { Definition = definition with { SubInstances = definition.SubInstances.Select(i => WithPresetValues(i, preset)).ToArray() } }
            : instance;
    }

    private static IEnumerable<LightState> ReadLights(ExportedModelInstance instance)
    {
        if (instance.Definition?.Content is ExportedLight light)
        {
            var id = IdOf(instance);
            var (type, kind) = light switch
            {
                ExportedPointLight => (LightType.Point, ExportedLightHelper.ExportedLightType.Point),
                ExportedSpotLight => (LightType.Spot, ExportedLightHelper.ExportedLightType.Spot),
                ExportedIesLight => (LightType.Ies, ExportedLightHelper.ExportedLightType.Ies),
                ExportedLinearLight => (LightType.Line, ExportedLightHelper.ExportedLightType.Linear),
                ExportedRectangularLight => (LightType.Rectangular, ExportedLightHelper.ExportedLightType.Rectangular),
                ExportedDiskLight => (LightType.Disk, ExportedLightHelper.ExportedLightType.Disk),
                _ => (LightType.Complex, ExportedLightHelper.ExportedLightType.Light),
            };
            yield return new LightState(
                id,
                light.Name ?? ExportedLightHelper.GetDefaultName(kind, id),
                type,
                instance.IsVisible && instance.IsLayerVisible,
                White,
                light.Intensity,
                Radius: light switch { ExportedPointLight p => p.LightSourceRadius, ExportedDiskLight d => d.LightSourceRadius, _ => null },
                Width: (light as ExportedRectangularLight)?.Width,
                Length: light switch { ExportedLinearLight l => l.Length, ExportedRectangularLight r => r.Length, _ => null },
                Angle: (light as ExportedSpotLight)?.BeamAngle);
        }
        foreach (var sub in instance.Definition?.SubInstances ?? [])
        {
            foreach (var subLight in ReadLights(sub))
            {
                yield return subLight;
            }
        }
    }

    private sealed record PresetIndex(Guid? Active, List<PresetIndexEntry> Presets);

    private sealed record PresetIndexEntry(Guid Id, string Name);
}
