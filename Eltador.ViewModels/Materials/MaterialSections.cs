/*
 * Section view models of the material editor, each mirroring one part of a material as
 * MaterialProperty values and texture slots. Every value and slot in a section is built with the
 * same onChanged callback, so a user edit calls the owner, which then rebuilds the material from
 * the sections. Load copies a material's settings in through MaterialProperty.Load and slot Load,
 * which update bindings without calling that callback. ToSettings or Apply builds fresh settings
 * from the current ActiveValues. Settings a Load does not recognise, or a null argument, mostly
 * leave the current values as they are.
 */
using Eltador.Cad.Materials;
using Eltador.RendererApi;
using Eltador.ViewModels.Materials.Textures;
using GlmSharp;

namespace Eltador.ViewModels.Materials;

public class AlbedoMaterialViewModel : MaterialSectionViewModel
{
    public AlbedoMaterialViewModel(Action onChanged) : base(onChanged)
    {
        DiffuseTexture = new AlbedoTextureSlot(onChanged);
        // Property(value) uses the start value as the default too, so SetToDefault returns to this
        // mid grey and CanSetToDefault is true for any other colour.
        DiffuseColor = Property(new dvec3(0.5, 0.5, 0.5));
        TintColor = Property(dvec3.Ones);
        ImageFade = Property(0.0);
    }

    public AlbedoTextureSlot DiffuseTexture { get; }
    public MaterialProperty<dvec3> DiffuseColor { get; }
    public MaterialProperty<dvec3> TintColor { get; }
    public MaterialProperty<double> ImageFade { get; }

    /// <summary>
    /// Null or an unknown settings type changes nothing. A colour that is no ExplicitColor keeps
    /// the current DiffuseColor. A plain colour clears the texture slot, while the texture-only
    /// case leaves DiffuseColor and ImageFade untouched.
    /// </summary>
    public void Load(AlbedoSettings? settings)
    {
        switch (settings)
        {
            case ColorAlbedoSettings color:
                DiffuseColor.Load(ColorOf(color.Color, DiffuseColor.ActiveValue));
                DiffuseTexture.Load(null);
                break;
            case TextureAlbedoSettings texture:
                DiffuseTexture.Load(texture.Texture);
                TintColor.Load(ColorOf(texture.TintColor, dvec3.Ones));
                break;
            case ColoredTextureAlbedoSettings colored:
                DiffuseTexture.Load(colored.Texture);
                DiffuseColor.Load(ColorOf(colored.Color, DiffuseColor.ActiveValue));
                TintColor.Load(ColorOf(colored.TintColor, dvec3.Ones));
                ImageFade.Load(colored.ImageFade);
                break;
        }
    }

    /// <summary>
    /// Any enabled texture yields ColoredTextureAlbedoSettings, so settings loaded as
    /// TextureAlbedoSettings come back in the coloured form with the current DiffuseColor. With no
    /// texture, TintColor and ImageFade are dropped.
    /// </summary>
    public AlbedoSettings ToSettings() => DiffuseTexture.ToTexture(SlotSource.ALBEDO) is { } texture
        ? new ColoredTextureAlbedoSettings { Texture = texture, Color = DiffuseColor.ActiveValue, TintColor = TintColor.ActiveValue, ImageFade = ImageFade.ActiveValue }
        : new ColorAlbedoSettings { Color = DiffuseColor.ActiveValue };

    /// <summary>
    /// Only an ExplicitColor gives its own value. Null or any other ColorSource returns the
    /// fallback, e.g. ColorOf(null, dvec3.Ones) is (1, 1, 1).
    /// </summary>
    internal static dvec3 ColorOf(ColorSource? source, dvec3 fallback) => source is ExplicitColor color ? color.Color : fallback;
}

public class ReflectiveMaterialViewModel : MaterialSectionViewModel
{
    public ReflectiveMaterialViewModel(Action onChanged, bool isMetallicVisible) : base(onChanged)
    {
        // Fixed for the section's lifetime; nothing here changes it after construction.
        IsMetallicVisible = isMetallicVisible;
        RoughnessTexture = new TextureSlot(onChanged);
        Roughness = Property(0.5);
        Specular = Property(0.5);
        Metallic = Property(0.0);
    }

    public bool IsMetallicVisible { get; }
    public TextureSlot RoughnessTexture { get; }
    public MaterialProperty<double> Roughness { get; }
    public MaterialProperty<double> Specular { get; }
    public MaterialProperty<double> Metallic { get; }

    /// <summary>
    /// Specular is always read. Metallic is read only from FullReflectionSettings, so basic
    /// settings keep the current Metallic. For a textured roughness, the plain Roughness value
    /// holds the texture's fallback.
    /// </summary>
    public void Load(BasicReflectionSettings? settings)
    {
        if (settings is null)
        {
            return;
        }
        Specular.Load(settings.Specular);
        switch (settings.Roughness)
        {
            case PlainRoughnessSettings plain:
                Roughness.Load(plain.Roughness);
                break;
            case TextureRoughnessSettings texture:
                Roughness.Load(texture.RoughnessFallback);
                RoughnessTexture.Load(texture.RoughnessTexture);
                break;
        }
        if (settings is FullReflectionSettings full)
        {
            Metallic.Load(full.Metallic);
        }
    }

    /// <summary>
    /// With an enabled texture, the Roughness slider value becomes RoughnessFallback; without one,
    /// it is the plain roughness.
    /// </summary>
    private RoughnessSettings RoughnessSettings => RoughnessTexture.ToTexture(SlotSource.ROUGHNESS) is { } texture
        ? new TextureRoughnessSettings { RoughnessTexture = texture, RoughnessFallback = Roughness.ActiveValue }
        : new PlainRoughnessSettings { Roughness = Roughness.ActiveValue };

    /// <summary>
    /// Leaves Metallic out; the owner picks this or ToFullSettings for the material kind.
    /// </summary>
    public BasicReflectionSettings ToBasicSettings() => new() { Roughness = RoughnessSettings, Specular = Specular.ActiveValue };

    public FullReflectionSettings ToFullSettings() => new() { Roughness = RoughnessSettings, Specular = Specular.ActiveValue, Metallic = Metallic.ActiveValue };
}

public class TransparencyMaterialViewModel : MaterialSectionViewModel
{
    public static string TransmittanceOpacityWarning { get; } = Localization.MaterialEditor.Transparency_TransmittanceOpacity_Warning;

    private bool _showTransmittanceOpacityWarning;

    public TransparencyMaterialViewModel(Action onChanged) : base(onChanged)
    {
        Texture = new OpacityTextureSlot(onChanged);
        HasTransparency = Property(false);
        Opacity = Property(1.0);
        RefractiveIndex = Property(1.5);
        Tint = Property(dvec3.Ones);
        FrostedGlass = Property(false);
        // Any property change of either value, including those raised by Load, recomputes the
        // warning, so it follows the user's edits at once.
        Opacity.PropertyChanged += (_, _) => UpdateWarning();
        HasTransparency.PropertyChanged += (_, _) => UpdateWarning();
    }

    /// <summary>False: the opacity image cuts the surface out; true: light passes through it (transmittance).</summary>
    public MaterialProperty<bool> HasTransparency { get; }
    public MaterialProperty<double> Opacity { get; }
    public MaterialProperty<double> RefractiveIndex { get; }
    public MaterialProperty<dvec3> Tint { get; }
    public MaterialProperty<bool> FrostedGlass { get; }
    public OpacityTextureSlot Texture { get; }

    /// <summary>Whether the opacity image is used.</summary>
    public MaterialProperty<bool> Enabled => Texture.Enabled;

    /// <summary>Shown while a transmitting material is fully opaque (nothing passes through); the user may dismiss it.</summary>
    public bool ShowTransmittanceOpacityWarning
    {
        get => _showTransmittanceOpacityWarning;
        set => SetProperty(ref _showTransmittanceOpacityWarning, value);
    }

    public void Load(TransparencySettings? settings)
    {
        // True for AlphaTransparencySettings and any type derived from it. Null turns both flags
        // off and clears the image, while Opacity, RefractiveIndex and Tint keep their values.
        HasTransparency.Load(settings is AlphaTransparencySettings);
        FrostedGlass.Load(settings is FrostedGlassTransparencySettings);
        if (settings is AlphaTransparencySettings alpha)
        {
            Opacity.Load(alpha.Opacity);
            RefractiveIndex.Load(alpha.RefractiveIndex);
            Tint.Load(AlbedoMaterialViewModel.ColorOf(alpha.TintColor, dvec3.Ones));
        }
        // Only the two textured kinds carry an image; every other case, null included, empties the
        // slot.
        Texture.Load(settings switch
        {
            TransparencyTextureTransparencySettings textured => textured.TransparencyTexture,
            MaskTextureTransparencySettings mask => mask.MaskTexture,
            _ => null,
        });
        // Load can leave both values unchanged, which raises no event, so the warning is
        // recomputed here as well; a warning the user dismissed comes back for the newly loaded
        // material.
        UpdateWarning();
    }

    /// <summary>
    /// Without transparency, only an enabled image matters: it becomes a mask, or null means no
    /// transparency, and Opacity is ignored. Frosted glass drops the image. Otherwise the image
    /// decides between plain and textured alpha, e.g. HasTransparency on, Opacity 0.3, no image
    /// gives AlphaTransparencySettings with Opacity 0.3.
    /// </summary>
    public TransparencySettings? ToSettings()
    {
        var texture = Texture.ToTexture(SlotSource.OpacityTexture);
        if (!HasTransparency.ActiveValue)
        {
            return texture is null ? null : new MaskTextureTransparencySettings { MaskTexture = texture };
        }
        if (FrostedGlass.ActiveValue)
        {
            return new FrostedGlassTransparencySettings { Opacity = Opacity.ActiveValue, RefractiveIndex = RefractiveIndex.ActiveValue, TintColor = Tint.ActiveValue };
        }
        return texture is null
            ? new AlphaTransparencySettings { Opacity = Opacity.ActiveValue, RefractiveIndex = RefractiveIndex.ActiveValue, TintColor = Tint.ActiveValue }
            : new TransparencyTextureTransparencySettings { TransparencyTexture = texture, Opacity = Opacity.ActiveValue, RefractiveIndex = RefractiveIndex.ActiveValue, TintColor = Tint.ActiveValue };
    }

    /// <summary>
    /// For example, HasTransparency on with Opacity 1.0 shows the warning, while Opacity 0.99 or
    /// HasTransparency off hides it.
    /// </summary>
    private void UpdateWarning() => ShowTransmittanceOpacityWarning = HasTransparency.ActiveValue && Opacity.ActiveValue >= 1;
}

public class GlassMaterialViewModel : MaterialSectionViewModel
{
    public GlassMaterialViewModel(Action onChanged) : base(onChanged)
    {
        BaseTexture = new AlbedoTextureSlot(onChanged);
        BaseColor = Property(dvec3.Ones);
        ImageFade = Property(0.0);
        FrostedGlass = Property(false);
        IndexOfRefraction = Property(1.5);
        Opacity = Property(0.1);
    }

    public AlbedoTextureSlot BaseTexture { get; }
    public MaterialProperty<dvec3> BaseColor { get; }
    public MaterialProperty<double> ImageFade { get; }
    public MaterialProperty<bool> FrostedGlass { get; }
    public MaterialProperty<double> IndexOfRefraction { get; }
    public MaterialProperty<double> Opacity { get; }

    /// <summary>
    /// Unknown albedo kinds change nothing, and the texture-only case keeps BaseColor. The frosted
    /// flag and the glass values are read only from alpha-type transparency; any other transparency
    /// leaves them as they were.
    /// </summary>
    public void Load(GlassMaterial glass)
    {
        switch (glass.Albedo)
        {
            case ColorAlbedoSettings color:
                BaseColor.Load(AlbedoMaterialViewModel.ColorOf(color.Color, dvec3.Ones));
                break;
            case ColoredTextureAlbedoSettings colored:
                BaseTexture.Load(colored.Texture);
                BaseColor.Load(AlbedoMaterialViewModel.ColorOf(colored.Color, dvec3.Ones));
                ImageFade.Load(colored.ImageFade);
                break;
            case TextureAlbedoSettings texture:
                BaseTexture.Load(texture.Texture);
                break;
        }
        if (glass.Transparency is AlphaTransparencySettings alpha)
        {
            FrostedGlass.Load(alpha is FrostedGlassTransparencySettings);
            IndexOfRefraction.Load(alpha.RefractiveIndex);
            Opacity.Load(alpha.Opacity);
        }
    }

    /// <summary>
    /// Overwrites both parts of the material every time. The albedo tint is fixed at white, and
    /// BaseColor serves both as albedo colour and as transmission tint, so the two cannot differ.
    /// </summary>
    public void Apply(GlassMaterial glass)
    {
        glass.Albedo = BaseTexture.ToTexture(SlotSource.ALBEDO) is { } texture
            ? new ColoredTextureAlbedoSettings { Texture = texture, Color = BaseColor.ActiveValue, TintColor = dvec3.Ones, ImageFade = ImageFade.ActiveValue }
            : new ColorAlbedoSettings { Color = BaseColor.ActiveValue };
        glass.Transparency = FrostedGlass.ActiveValue
            ? new FrostedGlassTransparencySettings { Opacity = Opacity.ActiveValue, RefractiveIndex = IndexOfRefraction.ActiveValue, TintColor = BaseColor.ActiveValue }
            : new AlphaTransparencySettings { Opacity = Opacity.ActiveValue, RefractiveIndex = IndexOfRefraction.ActiveValue, TintColor = BaseColor.ActiveValue };
    }
}

/// <summary>The blades of grass or the pile of a carpet.</summary>
public abstract class FibersMaterialViewModel : MaterialSectionViewModel
{
    /// <summary>
    /// Each start value is also the default that SetToDefault returns to.
    /// </summary>
    protected FibersMaterialViewModel(Action onChanged, double height, double heightVariation) : base(onChanged)
    {
        Height = Property(height);
        HeightVariation = Property(heightVariation);
    }

    public MaterialProperty<double> Height { get; }
    public MaterialProperty<double> HeightVariation { get; }
}

/// <summary>
/// Starts at height 0.05 with variation 0.5; the carpet section uses 0.01 for height.
/// </summary>
public class GrassMaterialViewModel(Action onChanged) : FibersMaterialViewModel(onChanged, 0.05, 0.5)
{
    public void Load(GrassSettings? settings)
    {
        // Null settings reload the current values, which changes nothing and raises no event.
        Height.Load(settings?.Height ?? Height.ActiveValue);
        HeightVariation.Load(settings?.HeightVariation ?? HeightVariation.ActiveValue);
    }

    public GrassSettings ToSettings() => new() { Height = Height.ActiveValue, HeightVariation = HeightVariation.ActiveValue };
}

public class CarpetMaterialViewModel(Action onChanged) : FibersMaterialViewModel(onChanged, 0.01, 0.5)
{
    public void Load(CarpetSettings? settings)
    {
        Height.Load(settings?.Height ?? Height.ActiveValue);
        HeightVariation.Load(settings?.HeightVariation ?? HeightVariation.ActiveValue);
    }

    public CarpetSettings ToSettings() => new() { Height = Height.ActiveValue, HeightVariation = HeightVariation.ActiveValue };
}

public class IlluminationMaterialViewModel : MaterialSectionViewModel
{
    public IlluminationMaterialViewModel(Action onChanged) : base(onChanged)
    {
        Color = Property(dvec3.Ones);
        Luminance = Property(1.0);
    }

    public MaterialProperty<dvec3> Color { get; }
    public MaterialProperty<double> Luminance { get; }

    public void Load(IlluminationSettings? settings)
    {
        // Null settings keep both values; the material's Strength is shown as Luminance.
        Color.Load(AlbedoMaterialViewModel.ColorOf(settings?.Color, Color.ActiveValue));
        Luminance.Load(settings?.Strength ?? Luminance.ActiveValue);
    }

    public IlluminationSettings ToSettings() => new() { Color = Color.ActiveValue, Strength = Luminance.ActiveValue };
}

public class WaterMaterialViewModel : MaterialSectionViewModel
{
    public WaterMaterialViewModel(Action onChanged) : base(onChanged)
    {
        Color = Property(new dvec3(0.1, 0.3, 0.4));
        OverrideWindSettings = Property(false);
        WindIntensity = Property(0.5);
        WindDirection = Property(0.0);
        WaveHeight = Property(0.5);
        WaveScale = Property(0.5);
        Caustics = Property(0.5);
    }

    public MaterialProperty<dvec3> Color { get; }
    public MaterialProperty<bool> OverrideWindSettings { get; }
    public MaterialProperty<double> WindIntensity { get; }

    /// <summary>The wind's direction in degrees.</summary>
    public MaterialProperty<double> WindDirection { get; }
    public MaterialProperty<double> WaveHeight { get; }
    public MaterialProperty<double> WaveScale { get; }
    public MaterialProperty<double> Caustics { get; }

    public void Load(WaterMaterial water)
    {
        Color.Load(AlbedoMaterialViewModel.ColorOf(water.WaterColor, Color.ActiveValue));
        WaveHeight.Load(water.WaveHeight);
        WaveScale.Load(water.WaveScale);
        Caustics.Load(water.CausticsIntensity);
        // Without overrides, WindIntensity and WindDirection keep their previous values, so
        // turning the override on shows them instead of fresh defaults.
        OverrideWindSettings.Load(water.WindSettingsOverrides is not null);
        if (water.WindSettingsOverrides is { } wind)
        {
            WindIntensity.Load(wind.Intensity);
            WindDirection.Load(wind.DirectionAngle);
        }
    }

    public void Apply(WaterMaterial water)
    {
        water.WaterColor = Color.ActiveValue;
        water.WaveHeight = WaveHeight.ActiveValue;
        water.WaveScale = WaveScale.ActiveValue;
        water.CausticsIntensity = Caustics.ActiveValue;
        // Turning the override off writes null, which removes the wind values from the material
        // while the editor still holds them.
        water.WindSettingsOverrides = OverrideWindSettings.ActiveValue
            ? new WindSettings { Intensity = WindIntensity.ActiveValue, DirectionAngle = WindDirection.ActiveValue }
            : null;
    }
}

public class BumpMaterialViewModel : MaterialSectionViewModel
{
    public BumpMaterialViewModel(Action onChanged) : base(onChanged)
    {
        Texture = new AlbedoAwareTextureSlot(onChanged);
        Amount = Property(0.01);
        NormalMapIntensity = Property(1.0);
    }

    public AlbedoAwareTextureSlot Texture { get; }
    public MaterialProperty<double> Amount { get; }
    public MaterialProperty<double> NormalMapIntensity { get; }
    public bool IsDisplacementMapEnabled => true;
    /// <summary>
    /// Amount is shared by bump and displacement maps; only a normal map hides it.
    /// </summary>
    public bool IsAmountVisible => SelectedHeightMapType != BumpMapKind.NormalMap;

    /// <summary>
    /// The kind lives in the slot's Settings and not in a MaterialProperty, so the setter raises
    /// its own notifications and calls OnChanged by hand. Setting the same kind returns early and
    /// writes nothing.
    /// </summary>
    public BumpMapKind SelectedHeightMapType
    {
        get => Texture.Settings.MapKind;
        set
        {
            if (value == Texture.Settings.MapKind)
            {
                return;
            }
            Texture.Settings.MapKind = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(IsAmountVisible));
            OnChanged();
        }
    }

    /// <summary>
    /// MapKind is set on the slot directly so loading does not call OnChanged; the two
    /// notifications at the end make up for the skipped setter. Null or unknown settings clear the
    /// texture but keep the chosen kind. A normal map leaves Amount unchanged, and bump or
    /// displacement maps leave NormalMapIntensity unchanged.
    /// </summary>
    public void Load(HeightSettings? settings)
    {
        switch (settings)
        {
            case NormalHeightSettings normal:
                Texture.Settings.MapKind = BumpMapKind.NormalMap;
                Texture.Load(normal.NormalTexture);
                NormalMapIntensity.Load(normal.Intensity);
                break;
            case BumpHeightSettings bump:
                Texture.Settings.MapKind = BumpMapKind.BumpMap;
                Texture.Load(bump.BumpTexture);
                Amount.Load(bump.Amount);
                break;
            case DisplacementHeightSettings displacement:
                Texture.Settings.MapKind = BumpMapKind.DisplacementMap;
                Texture.Load(displacement.DisplacementTexture);
                Amount.Load(displacement.Amount);
                break;
            default:
                Texture.Load(null);
                break;
        }
        RaisePropertyChanged(nameof(SelectedHeightMapType));
        RaisePropertyChanged(nameof(IsAmountVisible));
    }

    /// <summary>
    /// With no enabled image there are no height settings, whatever kind is selected. BumpMap and
    /// any kind not named below give BumpHeightSettings.
    /// </summary>
    public HeightSettings? ToSettings()
    {
        var texture = Texture.ToTexture(SlotSource.ALBEDO);
        if (texture is null)
        {
            return null;
        }
        return SelectedHeightMapType switch
        {
            BumpMapKind.NormalMap => new NormalHeightSettings { NormalTexture = texture, Intensity = NormalMapIntensity.ActiveValue },
            BumpMapKind.DisplacementMap => new DisplacementHeightSettings { DisplacementTexture = texture, Amount = Amount.ActiveValue },
            _ => new BumpHeightSettings { BumpTexture = texture, Amount = Amount.ActiveValue },
        };
    }
}

/// <summary>Where the albedo texture's coordinates come from; shown while the albedo has a texture.</summary>
public class TextureCoordinateTransformationViewModel(AlbedoTextureSlot slot) : ObservableObject
{
    /// <summary>
    /// This is the slot's own IsEnabled value, so unchecking it switches off the albedo texture
    /// itself, and the slot's callback writes the material.
    /// </summary>
    public MaterialProperty<bool> IsActive => slot.IsEnabled;

    /// <summary>
    /// Read through to the slot on each access; this class raises no change notification of its
    /// own.
    /// </summary>
    public bool HasTexture => slot.HasTexture;

    public TextureCoordinateSystem CoordinateSystem
    {
        get => slot.CoordinateSystem;
        // Goes to the slot's setter, which calls the material callback only when the system
        // actually changes.
        set => slot.CoordinateSystem = value;
    }
}
