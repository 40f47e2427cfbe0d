/*
 * Holds the editable state of one material, split into section view models chosen by its type.
 * Show loads a Material: it sets the type, rebuilds the sections for that type, then loads each
 * section from the matching material class. BuildMaterial goes the other way and assembles a new
 * Material of the active type from the sections. Every section and property is handed
 * OnMaterialEdited as its edit callback, so a subclass hears of each edit. A type change rebuilds
 * the sections and carries albedo, height and reflection across.
 */
using Eltador.Cad.Materials;
using Eltador.ViewModels.Materials.Textures;

namespace Eltador.ViewModels.Materials;

/// <summary>
/// What the material editor panel shows: the material's type and, per type, the sections that
/// apply to it (a section that does not apply is null).
/// </summary>
public abstract class MaterialEditorViewModelBase : ObservableObject
{
    private bool _dataIsLoaded;
    private bool _updatingMaterial;
    private TextureSlotBase? _selectedTextureSlot;
    private bool _materialPropertiesAreSelected = true;

    protected MaterialEditorViewModelBase()
    {
        // The type property calls OnTypeChanged instead of OnMaterialEdited, so a type edit
        // rebuilds the sections first and only then reports the edit.
        Type = new MaterialProperty<MaterialType>(MaterialType.Default, MaterialType.Default, OnTypeChanged);
        DoubleSided = new MaterialProperty<bool>(false, false, OnMaterialEdited);
    }

    public MaterialProperty<MaterialType> Type { get; }

    /// <summary>
    /// The types besides the general-purpose one: one list for every editor, so the type box keeps its items (and does
    /// not hand the type it showed to the next material) when the panel shows another material.
    /// </summary>
    public IReadOnlyList<MaterialTypeViewModel> Types => AllTypes;

    /// <summary>
    /// Built once, in the enum's declared order and without Default; being static, every editor
    /// binds the same item objects.
    /// </summary>
    private static readonly MaterialTypeViewModel[] AllTypes =
        Enum.GetValues<MaterialType>().Where(t => t != MaterialType.Default).Select(t => new MaterialTypeViewModel(t)).ToArray();

    public MaterialProperty<bool> DoubleSided { get; }

    /// <summary>Whether the edited material keeps a surface flag (double-sided) of its own to edit.</summary>
    public bool CanEditSurfaceFlags { get; private set; }

    /// <summary>The edited material is one setting (its sections shown at once) rather than several shown as tabs.</summary>
    public bool IsSingleMaterial => MaterialSettings.Count == 0;

    /// <summary>The settings of a material made of several, each with its own editor; none for a material of one kind.</summary>
    public IReadOnlyList<object> MaterialSettings { get; } = [];
    public object? SelectedMaterialSetting { get; set; }
    public virtual string? PlaceholderText => null;

    public AlbedoMaterialViewModel? Albedo { get; private set; }
    public BumpMaterialViewModel? Bump { get; private set; }
    public CarpetMaterialViewModel? Carpet { get; private set; }
    public GlassMaterialViewModel? Glass { get; private set; }
    public GrassMaterialViewModel? Grass { get; private set; }
    public ReflectiveMaterialViewModel? Reflection { get; private set; }
    public IlluminationMaterialViewModel? SelfIllumination { get; private set; }
    public TransparencyMaterialViewModel? Transparency { get; private set; }
    public WaterMaterialViewModel? Water { get; private set; }
    public TextureCoordinateTransformationViewModel? TextureCoordinateTransformation { get; private set; }

    public bool DataIsLoaded
    {
        get => _dataIsLoaded;
        protected set => SetProperty(ref _dataIsLoaded, value);
    }

    /// <summary>True while an edit is written to the material.</summary>
    public bool UpdatingMaterial
    {
        get => _updatingMaterial;
        protected set => SetProperty(ref _updatingMaterial, value);
    }

    public TextureSlotBase? SelectedTextureSlot
    {
        get => _selectedTextureSlot;
        set => SetProperty(ref _selectedTextureSlot, value);
    }

    public bool MaterialPropertiesAreSelected
    {
        get => _materialPropertiesAreSelected;
        set => SetProperty(ref _materialPropertiesAreSelected, value);
    }

    /// <summary>Shows the material: its type and the values of the sections of that type.</summary>
    protected void Show(Material material)
    {
        // The type is loaded before CreateSections so the new sections match it, and sections are
        // loaded only after CreateSections, which replaces them with fresh ones.
        Type.Load(TypeOf(material));
        DoubleSided.Load(material.DoubleSided == true);
        // A null flag means the material has none of its own: the box shows false, and
        // BuildMaterial writes null back instead of a value.
        CanEditSurfaceFlags = material.DoubleSided is not null;
        RaisePropertyChanged(nameof(CanEditSurfaceFlags));
        CreateSections(Type.ActiveValue);
        Albedo?.Load(material.Albedo);
        Bump?.Load(material.Height);
        // Each case loads only sections that CreateSections built for its type, which is what
        // makes the null-forgiving accesses hold; for example, a WaterMaterial loads only Water,
        // since Water leaves Reflection null. A class not matched here maps to Default in TypeOf,
        // so its Default sections are built but keep their starting values, apart from albedo and
        // height.
        switch (material)
        {
            case DefaultMaterial m:
                Reflection!.Load(m.Reflection);
                Transparency!.Load(m.Transparency);
                break;
            case GlassMaterial m:
                Glass!.Load(m);
                Reflection!.Load(m.Reflection);
                break;
            case ClearcoatMaterial m:
                Reflection!.Load(m.Reflection);
                break;
            case FoliageMaterial m:
                Reflection!.Load(m.Reflection);
                Transparency!.Load(m.Transparency);
                break;
            case GrassMaterial m:
                Reflection!.Load(m.Reflection);
                Grass!.Load(m.GrassSettings);
                break;
            case CarpetMaterial m:
                Reflection!.Load(m.Reflection);
                Carpet!.Load(m.CarpetSettings);
                break;
            case SelfIlluminatedMaterial m:
                Reflection!.Load(m.Reflection);
                Transparency!.Load(m.Transparency);
                SelfIllumination!.Load(m.Illumination);
                break;
            case WaterMaterial m:
                Water!.Load(m);
                break;
        }
        // Set last, so a subclass can check it to ignore edit callbacks raised before the first
        // load is complete.
        DataIsLoaded = true;
    }

    /// <summary>The material the editor shows now, named as given.</summary>
    public Material BuildMaterial(string name)
    {
        // Clearcoat and Default take full reflection settings, and the other reflective types take
        // basic ones. Foliage and SelfIlluminated keep transparency only when it is mask-texture
        // settings; otherwise the as cast leaves it null.
        Material material = Type.ActiveValue switch
        {
            MaterialType.Glass => BuildGlass(),
            MaterialType.Clearcoat => new ClearcoatMaterial { Reflection = Reflection!.ToFullSettings() },
            MaterialType.Foliage => new FoliageMaterial { Reflection = Reflection!.ToBasicSettings(), Transparency = Transparency!.ToSettings() as MaskTextureTransparencySettings },
            MaterialType.Grass => new GrassMaterial { Reflection = Reflection!.ToBasicSettings(), GrassSettings = Grass!.ToSettings() },
            MaterialType.Carpet => new CarpetMaterial { Reflection = Reflection!.ToBasicSettings(), CarpetSettings = Carpet!.ToSettings() },
            MaterialType.SelfIlluminated => new SelfIlluminatedMaterial
            {
                Reflection = Reflection!.ToBasicSettings(),
                Transparency = Transparency!.ToSettings() as MaskTextureTransparencySettings,
                Illumination = SelfIllumination!.ToSettings(),
            },
            MaterialType.Water => BuildWater(),
            _ => new DefaultMaterial { Reflection = Reflection!.ToFullSettings(), Transparency = Transparency!.ToSettings() },
        };
        material.Name = name;
        // Glass and water have no albedo section, because CreateSections leaves it null, so their
        // albedo is left as the class sets it.
        if (material is not (GlassMaterial or WaterMaterial))
        {
            material.Albedo = Albedo!.ToSettings();
        }
        // Null for water, whose bump section is null.
        material.Height = Bump?.ToSettings();
        // Writes null back when the shown material had no flag, so the flag stays absent instead
        // of becoming false.
        material.DoubleSided = CanEditSurfaceFlags ? DoubleSided.ActiveValue : null;
        return material;
    }

    /// <summary>
    /// Maps a material class to its type; a class not listed here, including DefaultMaterial, maps
    /// to Default.
    /// </summary>
    public static MaterialType TypeOf(Material material) => material switch
    {
        GlassMaterial => MaterialType.Glass,
        ClearcoatMaterial => MaterialType.Clearcoat,
        FoliageMaterial => MaterialType.Foliage,
        GrassMaterial => MaterialType.Grass,
        CarpetMaterial => MaterialType.Carpet,
        SelfIlluminatedMaterial => MaterialType.SelfIlluminated,
        WaterMaterial => MaterialType.Water,
        _ => MaterialType.Default,
    };

    /// <summary>Called after each edit of a value of the material.</summary>
    protected abstract void OnMaterialEdited();

    private Material BuildGlass()
    {
        // Glass takes basic reflection, and the glass section then writes its own values into the
        // same object.
        var glass = new GlassMaterial { Reflection = Reflection!.ToBasicSettings() };
        Glass!.Apply(glass);
        return glass;
    }

    private Material BuildWater()
    {
        var water = new WaterMaterial();
        Water!.Apply(water);
        return water;
    }

    private void OnTypeChanged()
    {
        // A new type keeps what both types have (albedo, reflection, height) and starts the rest anew.
        var kept = BuildMaterialForTypeChange();
        // The kept values were read just above, before CreateSections replaces the sections. A
        // section missing under either type gives or gets null. For example, switching to Glass
        // drops albedo, and switching from Water loads null into albedo, bump and reflection.
        CreateSections(Type.ActiveValue);
        Albedo?.Load(kept.Albedo);
        Bump?.Load(kept.Height);
        Reflection?.Load(kept.Reflection);
        // Reported as one edit after the new sections are loaded, so a subclass that writes sees
        // the new type with the kept values.
        OnMaterialEdited();
    }

    /// <summary>
    /// Reflection is read as full settings and held in the basic settings type, so the same value
    /// can be loaded into either kind of reflection section.
    /// </summary>
    private (AlbedoSettings? Albedo, HeightSettings? Height, BasicReflectionSettings? Reflection) BuildMaterialForTypeChange() =>
        (Albedo?.ToSettings(), Bump?.ToSettings(), Reflection?.ToFullSettings());

    private void CreateSections(MaterialType type)
    {
        // Water keeps none of the shared sections and Glass drops only albedo. The reflection flag
        // is true for Default and Clearcoat, the two types BuildMaterial builds with
        // ToFullSettings.
        var isWater = type == MaterialType.Water;
        Albedo = isWater || type == MaterialType.Glass ? null : new AlbedoMaterialViewModel(OnMaterialEdited);
        Bump = isWater ? null : new BumpMaterialViewModel(OnMaterialEdited);
        Reflection = isWater ? null : new ReflectiveMaterialViewModel(OnMaterialEdited, type is MaterialType.Default or MaterialType.Clearcoat);
        // Only the three types whose built material carries transparency get this section.
        Transparency = type is MaterialType.Default or MaterialType.Foliage or MaterialType.SelfIlluminated ? new TransparencyMaterialViewModel(OnMaterialEdited) : null;
        Glass = type == MaterialType.Glass ? new GlassMaterialViewModel(OnMaterialEdited) : null;
        Grass = type == MaterialType.Grass ? new GrassMaterialViewModel(OnMaterialEdited) : null;
        Carpet = type == MaterialType.Carpet ? new CarpetMaterialViewModel(OnMaterialEdited) : null;
        SelfIllumination = type == MaterialType.SelfIlluminated ? new IlluminationMaterialViewModel(OnMaterialEdited) : null;
        Water = isWater ? new WaterMaterialViewModel(OnMaterialEdited) : null;
        // Tied to the albedo section's diffuse texture, so it exists only when albedo does, which
        // excludes Glass and Water.
        TextureCoordinateTransformation = Albedo is null ? null : new TextureCoordinateTransformationViewModel(Albedo.DiffuseTexture);
        // Every section property is announced, even one that stays null, because each was just
        // replaced.
        foreach (var name in new[]
                 {
                     nameof(Albedo), nameof(Bump), nameof(Reflection), nameof(Transparency), nameof(Glass), nameof(Grass),
                     nameof(Carpet), nameof(SelfIllumination), nameof(Water), nameof(TextureCoordinateTransformation),
                 })
        {
            RaisePropertyChanged(name);
        }
    }
}
