/*
 * Models editing one or several lights at once. LightEditorViewModel takes the lights' current
 * states and builds a LightParameterPresenter for each numeric value and a LightProperty for each
 * other value. All of them get the per-light originals in the order of the lights array, and all
 * call back OnChanged, which re-announces HasChanges. Nothing is applied while editing: Save asks
 * each presenter and property for every light's post-edit value by index and hands the copied
 * states to the light management.
 */
using System.ComponentModel;
using GlmSharp;

namespace Eltador.ViewModels.LightManagement;

/// <summary>What the light editor shows: the shared properties of the lights being edited.</summary>
public interface ILightEditorPresenter : INotifyPropertyChanged, IDisposable
{
    int Count { get; }
    bool IsMultiEdit { get; }
    bool HasChanges { get; }
    ILightParameterPresenter Intensity { get; }
    ILightParameterPresenter Radius { get; }
    ILightParameterPresenter Width { get; }
    ILightParameterPresenter Length { get; }
    ILightParameterPresenter Angle { get; }
    LightProperty<bool> LightProperty_Headlights { get; }
    LightProperty<vec4> LightProperty_Intensity { get; }
    LightProperty<bool> LightProperty_Falloff { get; }
    LightProperty<string> LightProperty_LightType { get; }
    void Save();
}

/// <summary>
/// A numeric parameter of the edited lights. With one light, <see cref="Value"/> is its value; with
/// several, <see cref="Headlights"/> scales all of them together (-10 sets the minimum, 10 the
/// maximum, each step between changes them by a tenth).
/// </summary>
public interface ILightParameterPresenter : INotifyPropertyChanged
{
    string Label { get; }
    double Minimum { get; }
    double Maximum { get; }
    double Value { get; set; }
    double DefaultValue { get; }
    string OriginalUnit { get; }
    bool IsAvailable { get; }
    bool IsMultiEdit { get; }
    double Headlights { get; set; }
}

/// <summary>A non-numeric property of the edited lights.</summary>
public interface ILightProperty
{
    string Name { get; }
    bool IsMixed { get; }
    bool IsMultiEdit { get; }
    bool IsSupported { get; }
    bool CanSetToDefault { get; }
    void SetToDefault();
}

public class LightProperty<T>(string name, IReadOnlyList<T> originals, bool isSupported, Action onChanged) : ObservableObject, ILightProperty
{
    /// <summary>
    /// Starts at the first light's value; with no lights it is the type's default.
    /// </summary>
    private T _activeValue = originals.Count > 0 ? originals[0] : default!;
    private bool _changed;

    public string Name { get; } = name;

    public T ActiveValue
    {
        get => _activeValue;
        set
        {
            // Only a real change marks the property as set by the user.
            if (SetProperty(ref _activeValue, value))
            {
                Changed = true;
            }
        }
    }

    /// <summary>Whether the user set a value (it then applies to every edited light).</summary>
    public bool Changed
    {
        get => _changed;
        // Every assignment, even of the same value, raises the three notifications and the owner's
        // callback.
        private set
        {
            _changed = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(IsMixed));
            RaisePropertyChanged(nameof(CanSetToDefault));
            onChanged();
        }
    }

    /// <summary>
    /// Mixed means the lights disagree and the user has not chosen: originals true, false, true
    /// give two distinct values, so the property stays mixed until a value is set.
    /// </summary>
    public bool IsMixed => !Changed && originals.Distinct().Count() > 1;

    public bool IsMultiEdit => originals.Count > 1;

    public bool IsSupported { get; } = isSupported;

    public bool CanSetToDefault => Changed;

    public void SetToDefault()
    {
        // Writes the field directly so the setter does not mark the property as changed again;
        // Changed is cleared afterwards.
        _activeValue = originals.Count > 0 ? originals[0] : default!;
        RaisePropertyChanged(nameof(ActiveValue));
        Changed = false;
    }

    /// <summary>The value of the light at <paramref name="index"/> after the edit.</summary>
    public T ValueFor(int index) => Changed ? ActiveValue : originals[index];
}

/// <summary>
/// Holds the originals of one numeric value, one entry per light; null marks a light without that
/// value.
/// </summary>
public class LightParameterPresenter : ObservableObject, ILightParameterPresenter
{
    private readonly IReadOnlyList<double?> _originals;
    private readonly Action _onChanged;
    private readonly double _minimum;
    private readonly double _maximum;
    private readonly double _original;
    private double _value;
    private double _headlights;

    public LightParameterPresenter(string label, double minimum, double maximum, string unit, IReadOnlyList<double?> originals, Action onChanged)
    {
        Label = label;
        _minimum = minimum;
        _maximum = maximum;
        OriginalUnit = unit;
        _originals = originals;
        _onChanged = onChanged;
        // Usable only when there is at least one light and every light has the value; a single
        // null turns the whole parameter off.
        IsAvailable = originals.Count > 0 && originals.All(v => v.HasValue);
        // Value and the reset value start from the first light's value, or from 0 when the
        // parameter is unavailable.
        _value = _original = IsAvailable ? originals[0]!.Value : 0;
    }

    public string Label { get; }
    /// <summary>The range of <see cref="Value"/>, or with several lights the range of <see cref="Headlights"/>.</summary>
    public double Minimum => IsMultiEdit ? -10 : _minimum;
    public double Maximum => IsMultiEdit ? 10 : _maximum;
    public string OriginalUnit { get; }
    public bool IsAvailable { get; }
    public bool IsMultiEdit => _originals.Count > 1;
    /// <summary>What Reset puts back: the light's own value, or with several lights no change of <see cref="Headlights"/>.</summary>
    public double DefaultValue => IsMultiEdit ? 0 : _original;

    public double Value
    {
        get => _value;
        set
        {
            // Clamped to the range shown, which in multi-edit is −10 to 10; the callback runs only
            // when the clamped value differs from the current one.
            if (SetProperty(ref _value, Math.Clamp(value, Minimum, Maximum)))
            {
                _onChanged();
            }
        }
    }

    public double Headlights
    {
        get => _headlights;
        set
        {
            // Clamped to −10 to 10, so 12 is stored as 10.
            if (SetProperty(ref _headlights, Math.Clamp(value, -10, 10)))
            {
                _onChanged();
            }
        }
    }

    /// <summary>
    /// Single edit counts as changed when Value leaves the light's own value; multi-edit counts as
    /// changed when the scale is off 0.
    /// </summary>
    public bool HasChanges => IsAvailable && (IsMultiEdit ? Headlights != 0 : Value != DefaultValue);

    /// <summary>The value of the light at <paramref name="index"/> after the edit.</summary>
    public double? ValueFor(int index)
    {
        var original = _originals[index];
        // An unavailable parameter, or a light without the value, passes the original through
        // untouched.
        if (!IsAvailable || original is null)
        {
            return original;
        }
        if (!IsMultiEdit)
        {
            return Value;
        }
        // Scale s multiplies each light by 1 + s/10 and then clamps to the real range: an original
        // of 200 with s = 5 gives 300, and with s = −5 gives 100. The ends set every light to the
        // minimum or maximum regardless of its original.
        return Headlights switch
        {
            <= -10 => _minimum,
            >= 10 => _maximum,
            var s => Math.Clamp(original.Value * (1 + s / 10), _minimum, _maximum),
        };
    }
}

/// <summary>Edits one or several lights of the active preset; <see cref="Save"/> writes them into it.</summary>
public class LightEditorViewModel : ObservableObject, ILightEditorPresenter
{
    private readonly ILightManagement _lightManagement;
    private readonly LightViewModel[] _lights;

    public LightEditorViewModel(ILightManagement lightManagement, LightViewModel[] lights)
    {
        _lightManagement = lightManagement;
        _lights = lights;
        // States are taken once, and every originals list below shares this order, so index i
        // always refers to lights[i].
        var states = lights.Select(l => l.State).ToArray();
        // The unit is lm only when every light uses luminous power, else cd; an empty array gives
        // lm, since All is true then.
        var intensityUnit = states.All(s => LightViewModel.UsesLuminousPower(s.Type)) ? "lm" : "cd";
        // Intensity is never null, so this parameter is available whenever there is at least one
        // light.
        Intensity = new LightParameterPresenter(Localization.LightManagement.LightProperty_LuminousIntensity, 0, 1_000_000, intensityUnit, states.Select(s => (double?)s.Intensity).ToArray(), OnChanged);
        Radius = new LightParameterPresenter(Localization.LightManagement.LightProperty_LightSourceRadius, 0, 10, "m", states.Select(s => s.Radius).ToArray(), OnChanged);
        Width = new LightParameterPresenter(Localization.LightManagement.LightProperty_Width, 0, 100, "m", states.Select(s => s.Width).ToArray(), OnChanged);
        Length = new LightParameterPresenter(Localization.LightManagement.LightProperty_Length, 0, 100, "m", states.Select(s => s.Length).ToArray(), OnChanged);
        Angle = new LightParameterPresenter(Localization.LightManagement.LightProperty_BeamAngle, 0, Math.PI, "°", states.Select(s => s.Angle).ToArray(), OnChanged);
        LightProperty_Headlights = new BoolLightProperty(Localization.LightManagement.LightProperty_Visibility, states.Select(s => s.IsVisible).ToArray(), true, OnChanged);
        LightProperty_Intensity = new ColorLightProperty(Localization.LightManagement.LightProperty_Color, states.Select(s => s.Color).ToArray(), true, OnChanged);
        // The lights the CAD exports carry no falloff of their own: the property is not offered.
        LightProperty_Falloff = new BoolLightProperty(Localization.LightManagement.LightProperty_Falloff, states.Select(_ => true).ToArray(), false, OnChanged);
        // Supported only for a single light; IsMultiEdit reads _lights, which is assigned above.
        LightProperty_LightType = new StringLightProperty(Localization.LightManagement.LightProperty_CadName, states.Select(s => s.Name).ToArray(), !IsMultiEdit, OnChanged);
    }

    public int Count => _lights.Length;

    public bool IsMultiEdit => Count > 1;

    public ILightParameterPresenter Intensity { get; }
    public ILightParameterPresenter Radius { get; }
    public ILightParameterPresenter Width { get; }
    public ILightParameterPresenter Length { get; }
    public ILightParameterPresenter Angle { get; }
    public LightProperty<bool> LightProperty_Headlights { get; }
    public LightProperty<vec4> LightProperty_Intensity { get; }
    public LightProperty<bool> LightProperty_Falloff { get; }
    public LightProperty<string> LightProperty_LightType { get; }

    /// <summary>
    /// OfType keeps the concrete presenters, which are the ones built here; the falloff property is
    /// not counted.
    /// </summary>
    public bool HasChanges =>
        new[] { Intensity, Radius, Width, Length, Angle }.OfType<LightParameterPresenter>().Any(p => p.HasChanges)
        || LightProperty_Headlights.Changed || LightProperty_Intensity.Changed || LightProperty_LightType.Changed;

    public void Save()
    {
        // The casts rely on the constructor having stored LightParameterPresenter instances;
        // anything else would throw here.
        var parameters = (Intensity: (LightParameterPresenter)Intensity, Radius: (LightParameterPresenter)Radius, Width: (LightParameterPresenter)Width,
            Length: (LightParameterPresenter)Length, Angle: (LightParameterPresenter)Angle);
        // Each state is copied with a with expression, so the lights' own states are not altered
        // here. Intensity keeps the light's value when ValueFor gives null, while the other
        // numeric values may be null.
        var edited = _lights.Select((light, i) => light.State with
        {
            Intensity = parameters.Intensity.ValueFor(i) ?? light.State.Intensity,
            Radius = parameters.Radius.ValueFor(i),
            Width = parameters.Width.ValueFor(i),
            Length = parameters.Length.ValueFor(i),
            Angle = parameters.Angle.ValueFor(i),
            IsVisible = LightProperty_Headlights.ValueFor(i),
            Color = LightProperty_Intensity.ValueFor(i),
            Name = LightProperty_LightType.ValueFor(i),
        }).ToArray();
        // Hands all edited states over at once, in the order of the lights.
        _lightManagement.SetLights(edited);
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// The shared callback of every presenter and property.
    /// </summary>
    private void OnChanged() => RaisePropertyChanged(nameof(HasChanges));
}

/// <summary>The on/off properties (the views pick their template by this type).</summary>
public class BoolLightProperty(string name, IReadOnlyList<bool> originals, bool isSupported, Action onChanged)
    : LightProperty<bool>(name, originals, isSupported, onChanged);

/// <summary>The text properties.</summary>
public class StringLightProperty(string name, IReadOnlyList<string> originals, bool isSupported, Action onChanged)
    : LightProperty<string>(name, originals, isSupported, onChanged);

/// <summary>The colour properties (RGBA, 0–1).</summary>
public class ColorLightProperty(string name, IReadOnlyList<vec4> originals, bool isSupported, Action onChanged)
    : LightProperty<vec4>(name, originals, isSupported, onChanged);
