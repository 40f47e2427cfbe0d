using Eltador.Cad.ExportedWorld;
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
public class LightPreset(string name)
{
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
/// user made for them in this session.
/// </summary>
public class SceneLightManagement(EltadorScene scene) : ILightManagement
{
    private static readonly vec4 White = new(1, 1, 1, 1);
    private readonly List<LightPreset> _presets = new();
    private readonly object _lock = new();

    public event EventHandler? Changed;

    public IReadOnlyList<LightState> CadDefaults =>
        scene.FlatWorldHandle?.World.Geometry is { } root ? ReadLights(root).ToList() : [];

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

    public void ApplyDefaults()
    {
        ActivePreset = null;
        OnChanged();
    }

    public void ApplyPreset(LightPreset preset)
    {
        ActivePreset = preset;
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
        OnChanged();
        return preset;
    }

    public void RenamePreset(LightPreset preset, string name)
    {
        preset.Name = name;
        OnChanged();
    }

    public void ResetPreset(LightPreset preset)
    {
        lock (_lock)
        {
            preset.Lights.Clear();
        }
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
        OnChanged();
    }

    private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

    private static IEnumerable<LightState> ReadLights(ExportedModelInstance instance)
    {
        if (instance.Definition?.Content is ExportedLight light)
        {
            var persistentId = string.Join("/", instance.PersistentId);
            var id = persistentId.Length > 0 ? persistentId : instance.Id.ToString()!;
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
}
