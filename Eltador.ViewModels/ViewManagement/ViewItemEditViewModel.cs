/*
 * Turns a camera and sun into editable metres and degrees held in one immutable State record, and
 * rebuilds a camera and sun from the edited values. Every setter goes through Set, which swaps the
 * record, announces each changed field under its public name and re-announces the error flags.
 * Name edits also start an asynchronous check with the host. The saved record is the baseline for
 * the change flags until AcceptChanges replaces it. The renderer sees edits only when an Update
 * method is called.
 */
using Eltador.Cad.Documents;
using Eltador.Cad.Views;
using Eltador.EltadorSettings;
using Eltador.ViewModels.EltadorViews;
using Eltador.ViewModels.LightManagement;
using GlmSharp;

namespace Eltador.ViewModels.ViewManagement;

/// <summary>
/// A view being created or edited: its name, camera (position in metres, pitch and yaw in degrees,
/// projection), explicit sun (azimuth and altitude in degrees), favourite and linked presets. The
/// renderer follows the camera and sun while they are edited.
/// </summary>
public class ViewItemEditViewModel : ObservableObject
{
    /// <summary>Half the width of the window an orthogonal camera made from a perspective one shows, in metres.</summary>
    private const float OrthogonalHalfSize = 5;

    private readonly ICadViews _views;
    private readonly IRendererViewCamera _rendererCamera;
    /// <summary>
    /// The camera the edit started from; BuildCamera copies its projection settings while the
    /// projection is unchanged.
    /// </summary>
    private readonly Camera _camera;
    /// <summary>
    /// The starting sun; its place-and-time form is the fallback when no explicit sun is set.
    /// </summary>
    private readonly SunPosition? _sun;
    /// <summary>
    /// Values as last saved, the baseline for HasUnsavedChanges, CameraChanged and SunChanged.
    /// </summary>
    private State _saved;
    private State _state;
    private string? _nameError;
    private IReadOnlyCollection<ViewProperty> _failedProperties = [];
    /// <summary>
    /// Numbers the name checks; only the latest-numbered check may set NameError.
    /// </summary>
    private int _validation;
    /// <summary>
    /// Set once the edit is saved or created, after which a new view no longer counts as changed.
    /// </summary>
    private bool _isSaved;

    /// <summary>
    /// Without an explicit sun, azimuth and altitude start at 0. A linked visual preset missing
    /// from the list gets a reference built from the stored identifier and name. A light preset is
    /// matched by name and left null when absent.
    /// </summary>
    public ViewItemEditViewModel(
        ViewItemViewModel? view,
        ICadDocument document,
        string name,
        Camera camera,
        SunPosition? sun,
        EltadorViewData data,
        ICadViews views,
        IRendererViewCamera rendererCamera,
        IReadOnlyList<PresetReference> visualPresets,
        IReadOnlyList<LightPreset> lightPresets)
    {
        View = view;
        Document = document;
        _views = views;
        _rendererCamera = rendererCamera;
        _camera = camera;
        _sun = sun;
        VisualPresets = visualPresets;
        LightPresets = lightPresets;
        var forward = Forward(camera.Orientation);
        var explicitSun = sun as ExplicitSunPosition;
        // Pitch is the asin of the viewing direction's height and yaw is atan2(-x, -z), both in
        // degrees. For example, direction (0, 0, -1) gives pitch 0 and yaw 0, and (-1, 0, 0) gives
        // yaw 90. The clamp keeps asin from returning NaN when y drifts just past 1. Rounding to
        // six decimals turns 89.99999999999999 into 90.
        _state = _saved = new State(
            name,
            camera.Position.x,
            camera.Position.y,
            camera.Position.z,
            Math.Round(Degrees(Math.Asin(Math.Clamp(forward.y, -1, 1))), 6),
            Math.Round(Degrees(Math.Atan2(-forward.x, -forward.z)), 6),
            camera is PerspectiveCamera,
            explicitSun is not null,
            Degrees(explicitSun?.Azimuth ?? 0),
            Degrees(explicitSun?.Altitude ?? 0),
            data.IsFavorite,
            data.VisualPreset is { } preset ? visualPresets.FirstOrDefault(p => p.Id == preset.Identifier, new PresetReference(preset.Identifier, preset.Name)) : null,
            data.LightPreset is { } light ? lightPresets.FirstOrDefault(p => p.Name == light) : null);
    }

    /// <summary>The view edited; null while a new view is made.</summary>
    public ViewItemViewModel? View { get; }

    public ICadDocument Document { get; }

    public bool IsNew => View is null;

    public IReadOnlyList<PresetReference> VisualPresets { get; }

    public IReadOnlyList<LightPreset> LightPresets { get; }

    /// <summary>
    /// A null name is stored as empty; only name edits start a host check.
    /// </summary>
    public string Name { get => _state.Name; set => Set(_state with { Name = value ?? string.Empty }, validateName: true); }

    public double PositionX { get => _state.X; set => Set(_state with { X = value }); }

    public double PositionY { get => _state.Y; set => Set(_state with { Y = value }); }

    public double PositionZ { get => _state.Z; set => Set(_state with { Z = value }); }

    /// <summary>Up and down, -90 to 90 degrees.</summary>
    public double Pitch { get => _state.Pitch; set => Set(_state with { Pitch = value }); }

    /// <summary>Round the vertical axis, -360 to 360 degrees; 0 looks along -Z.</summary>
    public double Yaw { get => _state.Yaw; set => Set(_state with { Yaw = value }); }

    public bool IsPerspective { get => _state.IsPerspective; set => Set(_state with { IsPerspective = value }); }

    public bool HasExplicitSunPosition { get => _state.HasExplicitSun; set => Set(_state with { HasExplicitSun = value }); }

    public double SunAzimuth { get => _state.Azimuth; set => Set(_state with { Azimuth = value }); }

    public double SunAltitude { get => _state.Altitude; set => Set(_state with { Altitude = value }); }

    public bool IsFavorite { get => _state.IsFavorite; set => Set(_state with { IsFavorite = value }); }

    public PresetReference? LinkedVisualPreset { get => _state.VisualPreset; set => Set(_state with { VisualPreset = value }); }

    public LightPreset? LinkedLightPreset { get => _state.LightPreset; set => Set(_state with { LightPreset = value }); }

    /// <summary>
    /// NaN fails both range tests, so it is tested on its own.
    /// </summary>
    public bool PitchError => Pitch is < -90 or > 90 || double.IsNaN(Pitch);

    public bool YawError => Yaw is < -360 or > 360 || double.IsNaN(Yaw);

    /// <summary>
    /// Altitude is checked only while an explicit sun is on.
    /// </summary>
    public bool SunAltitudeError => HasExplicitSunPosition && SunAltitude is < -90 or > 90;

    /// <summary>Why the name can't be taken, null when it can.</summary>
    public string? NameError
    {
        get => _nameError;
        private set
        {
            if (SetProperty(ref _nameError, value))
            {
                RaiseErrorStates();
            }
        }
    }

    public bool HasErrors => PitchError || YawError || SunAltitudeError || NameError is not null;

    public bool ErrorBlocksSave => HasErrors;

    /// <summary>The view's document was closed: nothing can be edited or saved.</summary>
    public bool ViewErrorBlocksAllInput => Document.IsClosed;

    /// <summary>The properties the last save could not apply to the host's view.</summary>
    public IReadOnlyCollection<ViewProperty> FailedProperties => _failedProperties;

    /// <summary>
    /// A new view counts as changed until its first save, even with no edits. After that, the whole
    /// record is compared with the saved one.
    /// </summary>
    public bool HasUnsavedChanges => (IsNew && !_isSaved) || _state != _saved;

    /// <summary>Only the projection differs from the saved view.</summary>
    public bool HasOnlyProjectionModeChanged =>
        !IsNew && _state.IsPerspective != _saved.IsPerspective && _state with { IsPerspective = _saved.IsPerspective } == _saved;

    /// <summary>
    /// Compares only position, pitch, yaw and projection, so a save sends a camera only when one of
    /// these differs.
    /// </summary>
    public bool CameraChanged => (IsNew && !_isSaved) || (_state.X, _state.Y, _state.Z, _state.Pitch, _state.Yaw, _state.IsPerspective) != (_saved.X, _saved.Y, _saved.Z, _saved.Pitch, _saved.Yaw, _saved.IsPerspective);

    public bool SunChanged => (IsNew && !_isSaved) || (_state.HasExplicitSun, _state.Azimuth, _state.Altitude) != (_saved.HasExplicitSun, _saved.Azimuth, _saved.Altitude);

    public void SetErrorState(IEnumerable<ViewProperty> failedProperties)
    {
        // Duplicates are dropped and the rest sorted, so the same failures always show in the same
        // order.
        _failedProperties = failedProperties.Distinct().OrderBy(p => p).ToList();
        RaisePropertyChanged(nameof(FailedProperties));
    }

    /// <summary>The edits are saved: they are the view's values from now on.</summary>
    public void AcceptChanges()
    {
        // The current record becomes the baseline, so every change flag reads false until the next
        // edit.
        _saved = _state;
        _isSaved = true;
        SetErrorState([]);
        RaisePropertyChanged(nameof(HasUnsavedChanges));
    }

    /// <summary>Checks the name with the host (in the background) and tells every error state again.</summary>
    public void QueueUpdateErrorStates()
    {
        RaiseErrorStates();
        // The check is not awaited; its result arrives later through NameError.
        _ = ValidateNameAsync();
    }

    public EltadorViewData ToViewData() => new(
        Name,
        IsFavorite,
        LinkedVisualPreset is { } preset ? new PresetSettingsSource(preset.Id, preset.Name) : null,
        LinkedLightPreset?.Name);

    /// <summary>
    /// The orientation depends only on yaw and pitch, so no roll is kept. For example, yaw 90 and
    /// pitch 0 give direction (-1, 0, 0) and up (0, 1, 0). The right axis, direction cross up, is
    /// then (0, 0, -1). The matrix columns are right, direction and up, which is the layout Forward
    /// reads back from column 1.
    /// </summary>
    public Camera BuildCamera()
    {
        var yaw = Radians(Yaw);
        var pitch = Radians(Pitch);
        // The orientation's columns are the camera's right, viewing direction and up, as the plug-in's view parser builds them.
        var direction = new dvec3(-Math.Sin(yaw) * Math.Cos(pitch), Math.Sin(pitch), -Math.Cos(yaw) * Math.Cos(pitch));
        var up = new dvec3(Math.Sin(yaw) * Math.Sin(pitch), Math.Cos(pitch), Math.Cos(yaw) * Math.Sin(pitch));
        var orientation = dquat.FromMat3(new dmat3(dvec3.Cross(direction, up), direction, up));
        var position = new dvec3(PositionX, PositionY, PositionZ);
        // An unchanged projection copies the starting camera and keeps its field of view or
        // window. A switch to perspective gets a 60-degree horizontal field of view, and a switch
        // to orthogonal gets a window 10 m wide and high.
        return (IsPerspective, _camera) switch
        {
            (true, PerspectiveCamera perspective) => perspective with { Position = position, Orientation = orientation },
            (true, _) => new PerspectiveCamera { Position = position, Orientation = orientation, FieldOfView = new FieldOfView { Angle = Math.PI / 3, Orientation = FieldOfViewOrientation.Horizontal } },
            (false, OrthogonalCamera orthogonal) => orthogonal with { Position = position, Orientation = orientation },
            _ => new OrthogonalCamera { Position = position, Orientation = orientation, OrthoWindow = new vec4(-OrthogonalHalfSize, OrthogonalHalfSize, -OrthogonalHalfSize, OrthogonalHalfSize) },
        };
    }

    /// <summary>The explicit sun when set; otherwise the place-and-time sun the view or the renderer has, null when neither has one.</summary>
    public SunPosition? BuildSunPosition() => HasExplicitSunPosition
        ? new ExplicitSunPosition { Azimuth = Radians(SunAzimuth), Altitude = Radians(SunAltitude) }
        : _sun as PlaceAndTimeSunPosition ?? _rendererCamera.SunPosition as PlaceAndTimeSunPosition;

    /// <summary>
    /// Position and orientation updates both rebuild the whole camera, so either one sends every
    /// current camera value.
    /// </summary>
    public void UpdateRendererCameraPosition() => _rendererCamera.SetCamera(BuildCamera());

    public void UpdateRendererCameraOrientation() => _rendererCamera.SetCamera(BuildCamera());

    /// <summary>
    /// Sends BuildSunPosition's result, which is null when the sun isn't explicit and neither the
    /// view nor the renderer has a place-and-time sun.
    /// </summary>
    public void UpdateRendererSunPosition() => _rendererCamera.SetSunPosition(BuildSunPosition());

    private async Task ValidateNameAsync()
    {
        // Each call takes its number before any await. If "A" and then "AB" are typed, the check
        // for "A" (1) is dropped if it finishes after the check for "AB" (2) has started.
        var validation = ++_validation;
        var name = Name;
        string? error;
        if (string.IsNullOrWhiteSpace(name))
        {
            error = Localization.ViewManagement.InvalidName_Empty_Body;
        }
        else if (!IsNew && name == View!.Name)
        {
            // An existing view keeping its own name is accepted without asking the host.
            error = null;
        }
        else
        {
            var result = await _views.ValidateViewNameAsync(name);
            // An invalid result with no message falls back to the empty-name text.
            error = result.IsNameValid ? null : result.ErrorMessage ?? Localization.ViewManagement.InvalidName_Empty_Body;
        }
        // Only the check of the latest name counts.
        if (validation == _validation)
        {
            NameError = error;
        }
    }

    private void Set(State state, bool validateName = false)
    {
        // An equal record raises nothing and starts no name check.
        if (state == _state)
        {
            return;
        }
        var old = _state;
        _state = state;
        // Reflection compares each State property of the old and new record and announces only
        // those that differ. Each is announced under the public name from PropertyNames; names
        // such as Pitch or Name match and pass through unchanged.
        foreach (var property in typeof(State).GetProperties().Where(p => !Equals(p.GetValue(old), p.GetValue(state))))
        {
            RaisePropertyChanged(PropertyNames.GetValueOrDefault(property.Name, property.Name));
        }
        RaisePropertyChanged(nameof(HasUnsavedChanges));
        RaisePropertyChanged(nameof(HasOnlyProjectionModeChanged));
        RaiseErrorStates();
        if (validateName)
        {
            _ = ValidateNameAsync();
        }
    }

    /// <summary>
    /// NameError is not raised here; its own setter raises it when the check's result changes.
    /// </summary>
    private void RaiseErrorStates()
    {
        RaisePropertyChanged(nameof(PitchError));
        RaisePropertyChanged(nameof(YawError));
        RaisePropertyChanged(nameof(SunAltitudeError));
        RaisePropertyChanged(nameof(HasErrors));
        RaisePropertyChanged(nameof(ErrorBlocksSave));
    }

    /// <summary>
    /// Maps State fields to the public properties that expose them under other names; Set uses it
    /// for change notifications.
    /// </summary>
    private static readonly Dictionary<string, string> PropertyNames = new()
    {
        [nameof(State.X)] = nameof(PositionX),
        [nameof(State.Y)] = nameof(PositionY),
        [nameof(State.Z)] = nameof(PositionZ),
        [nameof(State.HasExplicitSun)] = nameof(HasExplicitSunPosition),
        [nameof(State.Azimuth)] = nameof(SunAzimuth),
        [nameof(State.Altitude)] = nameof(SunAltitude),
        [nameof(State.VisualPreset)] = nameof(LinkedVisualPreset),
        [nameof(State.LightPreset)] = nameof(LinkedLightPreset),
    };

    /// <summary>Where the camera looks: the orientation's second column (its Y axis) in the world.</summary>
    private static dvec3 Forward(dquat q) => q.ToMat3.Column1;

    /// <summary>
    /// Values are stored in degrees; the camera, sun and trigonometry use radians, so 90 degrees
    /// becomes π/2.
    /// </summary>
    private static double Degrees(double radians) => radians * 180 / Math.PI;

    private static double Radians(double degrees) => degrees * Math.PI / 180;

    /// <summary>
    /// Holds every editable value. Its value equality drives Set's early return and all the change
    /// flags, so only values kept here are tracked.
    /// </summary>
    private sealed record State(
        string Name,
        double X,
        double Y,
        double Z,
        double Pitch,
        double Yaw,
        bool IsPerspective,
        bool HasExplicitSun,
        double Azimuth,
        double Altitude,
        bool IsFavorite,
        PresetReference? VisualPreset,
        LightPreset? LightPreset);
}
