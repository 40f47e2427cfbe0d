/*
 * Wraps one immutable LightState for the panel list, deriving its shape and distribution from its
 * type. Visibility is its only writable value, sent out through the write callback, which the
 * manager leaves null while the CAD values are shown.
 */
using GlmSharp;

namespace Eltador.ViewModels.LightManagement;

/// <summary>A light in the panel's list; setting its visibility writes it into the active preset.</summary>
public class LightViewModel : ObservableObject
{
    /// <summary>
    /// Null makes IsVisible read-only.
    /// </summary>
    private readonly Action<LightState>? _write;
    private LightState _state;

    public LightViewModel(LightState state, Action<LightState>? write)
    {
        _state = state;
        _write = write;
    }

    public LightState State => _state;

    public string Name => _state.Name;

    public LightType Type => _state.Type;

    /// <summary>
    /// Only Line, Rectangular and Disk have a sized shape; Spot, Ies and the rest count as a point.
    /// </summary>
    public LightShape Shape => _state.Type switch
    {
        LightType.Line => LightShape.Line,
        LightType.Rectangular => LightShape.Rect,
        LightType.Disk => LightShape.Circle,
        _ => LightShape.Point,
    };

    public LightDistribution Distribution => _state.Type switch
    {
        LightType.Spot => LightDistribution.Spot,
        LightType.Ies => LightDistribution.PhotometricWeb,
        LightType.Rectangular or LightType.Disk => LightDistribution.Hemispherical,
        _ => LightDistribution.Spherical,
    };

    public bool IsVisible
    {
        get => _state.IsVisible;
        set
        {
            // Without the callback, a set is ignored and the state stays as it was.
            if (value != _state.IsVisible && _write is not null)
            {
                _state = _state with { IsVisible = value };
                RaisePropertyChanged();
                // The write raises the service's Changed event, which rebuilds the manager's
                // Lights, so this instance is replaced.
                _write(_state);
            }
        }
    }

    public vec4 Color => _state.Color;

    public double Intensity => _state.Intensity;

    public double? Radius => _state.Radius;

    public double? Width => _state.Width;

    public double? Length => _state.Length;

    public double? Angle => _state.Angle;

    /// <summary>The unit of <see cref="Intensity"/>: luminous power for area lights, luminous intensity for the others.</summary>
    public string GetIntensityUnit() => UsesLuminousPower(_state.Type) ? "lm" : "cd";

    /// <summary>
    /// A Line light is not an area light here: it stays in cd.
    /// </summary>
    public static bool UsesLuminousPower(LightType type) => type is LightType.Rectangular or LightType.Disk;
}
