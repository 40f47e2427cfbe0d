/*
 * Wraps each supported light kind in a strategy. The strategy exposes the light's numbers as
 * CustomObjectProperty values, seeded from the light and defaulted from CustomObjectDefaults.
 * Every property change, and every IES file load or clear, calls the one onChanged callback that
 * the owner passes in. ToLight then builds a new light from the current values.
 * IesLightEditStrategy is also the base of the spot strategy, so its ToLight can turn a spot into
 * an IES light, and back again, depending on whether a profile is held.
 */
using Eltador.Cad.CustomObjects;

namespace Eltador.ViewModels.CustomObjects;

/// <summary>The editable values of one kind of light; <see cref="ToLight"/> gives the light they describe.</summary>
public abstract class LightEditStrategy
{
    /// <summary>
    /// The owner's callback, shared by every property of this strategy and by RaiseChanged, so the
    /// owner is not told which value changed.
    /// </summary>
    private readonly Action _onChanged;

    protected LightEditStrategy(Action onChanged)
    {
        _onChanged = onChanged;
    }

    public abstract Light ToLight();

    /// <summary>
    /// The property sends each change straight to the owner's callback.
    /// </summary>
    protected CustomObjectProperty<double> Property(double value, double defaultValue) => new(value, defaultValue, _onChanged);

    /// <summary>
    /// Used for changes that are not property edits, such as loading or clearing an IES profile.
    /// </summary>
    protected void RaiseChanged() => _onChanged();

    /// <summary>The strategy that edits the given light.</summary>
    public static LightEditStrategy Create(Light light, Action onChanged) => light switch
    {
        SphericalLight l => new SphericalLightStrategy(l, onChanged),
        SpotLight l => new SpotLightStrategy(l, onChanged),
        IesLight l => new IesLightEditStrategy(l, onChanged),
        LinearLight l => new LinearLightStrategy(l, onChanged),
        RectangularLight l => new RectangularLightStrategy(l, onChanged),
        DiskLight l => new DiskLightStrategy(l, onChanged),
        _ => throw new NotSupportedException($"Light '{light.GetType().Name}' is not supported."),
    };
}

public class SphericalLightStrategy : LightEditStrategy
{
    public SphericalLightStrategy(SphericalLight light, Action onChanged) : base(onChanged)
    {
        LuminousIntensity = Property(light.LuminousIntensity, CustomObjectDefaults.SphericalLight.LuminousIntensity);
        LightSourceRadius = Property(light.LightSourceRadius, CustomObjectDefaults.SphericalLight.LightSourceRadius);
    }

    public CustomObjectProperty<double> LuminousIntensity { get; }
    public CustomObjectProperty<double> LightSourceRadius { get; }

    /// <summary>
    /// Builds a new light on each call, so the returned light carries the values of that moment.
    /// </summary>
    public override Light ToLight() => new SphericalLight
    {
        LuminousIntensity = LuminousIntensity.ActiveValue,
        LightSourceRadius = LightSourceRadius.ActiveValue,
    };
}

/// <summary>A light shaped by an IES profile; without a profile it is a plain spot light.</summary>
public class IesLightEditStrategy : LightEditStrategy
{
    /// <summary>
    /// The raw bytes of the profile; null means no profile, and then ToLight gives a SpotLight.
    /// </summary>
    private byte[]? _iesFileContent;

    /// <summary>
    /// Chains to the protected constructor for the intensity, then copies the profile and its
    /// filename hint.
    /// </summary>
    public IesLightEditStrategy(IesLight light, Action onChanged) : this(light.LuminousIntensity, onChanged)
    {
        _iesFileContent = light.IesFileContent;
        IesFilePath = light.FilenameHint;
    }

    /// <summary>
    /// SpotLightStrategy uses this constructor; it has no profile, so _iesFileContent stays null
    /// until LoadIesFile. The intensity default comes from the spot light defaults, for IES lights
    /// too.
    /// </summary>
    protected IesLightEditStrategy(double luminousIntensity, Action onChanged) : base(onChanged)
    {
        LuminousIntensity = Property(luminousIntensity, CustomObjectDefaults.SpotLight.LuminousIntensity);
    }

    public CustomObjectProperty<double> LuminousIntensity { get; }

    public string? IesFilePath { get; private set; }

    public void LoadIesFile(string? filepath)
    {
        // A null or empty path does nothing and raises no change.
        if (string.IsNullOrEmpty(filepath))
        {
            return;
        }
        // If the read throws, the exception leaves before any field is set, so the old profile and
        // path stay as they were.
        _iesFileContent = File.ReadAllBytes(filepath);
        IesFilePath = filepath;
        RaiseChanged();
    }

    /// <summary>
    /// Raises a change even when no profile was held.
    /// </summary>
    public void ClearIesFile()
    {
        _iesFileContent = null;
        IesFilePath = null;
        RaiseChanged();
    }

    /// <summary>
    /// Example: a spot strategy with BeamAngle 30 loads a file, and ToLight now gives an IesLight
    /// in which the beam angle is not kept. Clearing the file gives a SpotLight with a beam angle
    /// of 30 again.
    /// </summary>
    public override Light ToLight() => _iesFileContent is null
        ? new SpotLight { LuminousIntensity = LuminousIntensity.ActiveValue, BeamAngle = BeamAngleValue }
        : new IesLight { LuminousIntensity = LuminousIntensity.ActiveValue, IesFileContent = _iesFileContent, FilenameHint = IesFilePath };

    /// <summary>
    /// A plain IES strategy has no beam angle of its own, so clearing its profile gives a spot with
    /// the default of 45.
    /// </summary>
    protected virtual double BeamAngleValue => CustomObjectDefaults.SpotLight.BeamAngle;
}

public class SpotLightStrategy : IesLightEditStrategy
{
    public SpotLightStrategy(SpotLight light, Action onChanged) : base(light.LuminousIntensity, onChanged)
    {
        BeamAngle = Property(light.BeamAngle, CustomObjectDefaults.SpotLight.BeamAngle);
    }

    public CustomObjectProperty<double> BeamAngle { get; }

    /// <summary>
    /// Feeds the edited beam angle into the spot branch of the base ToLight.
    /// </summary>
    protected override double BeamAngleValue => BeamAngle.ActiveValue;
}

public class LinearLightStrategy : LightEditStrategy
{
    public LinearLightStrategy(LinearLight light, Action onChanged) : base(onChanged)
    {
        LuminousIntensity = Property(light.LuminousIntensity, CustomObjectDefaults.LinearLight.LuminousIntensity);
        Length = Property(light.Length, CustomObjectDefaults.LinearLight.Length);
    }

    public CustomObjectProperty<double> LuminousIntensity { get; }
    public CustomObjectProperty<double> Length { get; }

    public override Light ToLight() => new LinearLight { LuminousIntensity = LuminousIntensity.ActiveValue, Length = Length.ActiveValue };
}

public class RectangularLightStrategy : LightEditStrategy
{
    public RectangularLightStrategy(RectangularLight light, Action onChanged) : base(onChanged)
    {
        LuminousPower = Property(light.LuminousPower, CustomObjectDefaults.RectangularLight.LuminousPower);
        Length = Property(light.Length, CustomObjectDefaults.RectangularLight.Length);
        Width = Property(light.Width, CustomObjectDefaults.RectangularLight.Width);
    }

    public CustomObjectProperty<double> LuminousPower { get; }
    public CustomObjectProperty<double> Length { get; }
    public CustomObjectProperty<double> Width { get; }

    public override Light ToLight() => new RectangularLight
    {
        LuminousPower = LuminousPower.ActiveValue,
        Length = Length.ActiveValue,
        Width = Width.ActiveValue,
    };
}

public class DiskLightStrategy : LightEditStrategy
{
    public DiskLightStrategy(DiskLight light, Action onChanged) : base(onChanged)
    {
        LuminousPower = Property(light.LuminousPower, CustomObjectDefaults.DiskLight.LuminousPower);
        LightSourceRadius = Property(light.LightSourceRadius, CustomObjectDefaults.DiskLight.LightSourceRadius);
    }

    public CustomObjectProperty<double> LuminousPower { get; }
    public CustomObjectProperty<double> LightSourceRadius { get; }

    public override Light ToLight() => new DiskLight
    {
        LuminousPower = LuminousPower.ActiveValue,
        LightSourceRadius = LightSourceRadius.ActiveValue,
    };
}
