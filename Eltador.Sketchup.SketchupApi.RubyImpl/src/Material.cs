/*
 * Exposes a host material's basic and physically based settings as properties. Each getter and
 * setter is a single call to the Ruby object in Value, so nothing is cached and every read goes to
 * the host. Numeric and boolean values pass through directly, colours convert through ToGlm and
 * ToRuby, and enums travel as integers. Textures come back as fresh Entity.Create wrappers and are
 * set from a file name or an image representation.
 */
using System.Linq;

using GlmSharp;

using Eltador.Sketchup.SketchupApi.Sketchup;

using Eltador.Ruby;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Material : Entity, IMaterial
{
	/// <summary>
	/// The double passes through unchecked on this side; any range the host enforces applies only
	/// there.
	/// </summary>
	public double Alpha
	{
		get => RubyApi.rb_funcallv(Value, "alpha");
		set => RubyApi.rb_funcallv(Value, "alpha=", value);
	}

	/// <summary>
	/// The colour is four byte channels, so each component lies from 0 to 255.
	/// </summary>
	public gvec4<byte> Color
	{
		get => RubyApi.rb_funcallv(Value, "color").ToGlm();
		set => RubyApi.rb_funcallv(Value, "color=", value.ToRuby());
	}

	/// <summary>
	/// The integer from Ruby is cast straight to the enum, so a value with no matching member comes
	/// through as an unnamed MaterialType without error. ColorizeType, Workflow and NormalStyle
	/// read the same way.
	/// </summary>
	public MaterialType MaterialType => (MaterialType)(int)RubyApi.rb_funcallv(Value, "materialType");

	public ColorizeType ColorizeType
	{
		get => (ColorizeType)(int)RubyApi.rb_funcallv(Value, "colorize_type");
		set => RubyApi.rb_funcallv(Value, "colorize_type=", (int)value);
	}

	/// <summary>
	/// Each element of the returned Ruby array is converted to double; an empty Ruby array gives an
	/// empty C# array.
	/// </summary>
	public double[] ColorizeDeltas => ((RubyValue[])RubyApi.rb_funcallv(Value, "colorize_deltas")).Select((x) => (double)x).ToArray();

	public string Name => RubyApi.rb_funcallv(Value, "name");

	public string DisplayName => RubyApi.rb_funcallv(Value, "display_name");

	public ITexture Texture => Entity.Create<ITexture>(RubyApi.rb_funcallv(Value, "texture"));

	public bool UsesAlpha => RubyApi.rb_funcallv(Value, "use_alpha?");

    internal Material(RubyValue value) : base(value) { }

	/// <summary>
	/// Sends the file name string to texture=; the Texture getter then returns a new wrapper on
	/// each read.
	/// </summary>
	public void SetTexture(string filename) => RubyApi.rb_funcallv(Value, "texture=", filename);

    public WorkflowType Workflow => (WorkflowType)(int)RubyApi.rb_funcallv(Value, "workflow");

    public bool AmbientOcclusionEnabled => RubyApi.rb_funcallv(Value, "ao_enabled?");

    public double AmbientOcclusionStrength
    {
        get => RubyApi.rb_funcallv(Value, "ao_strength");
        set => RubyApi.rb_funcallv(Value, "ao_strength=", value);
    }

    public ITexture AmbientOcclusionTexture => Entity.Create<ITexture>(RubyApi.rb_funcallv(Value, "ao_texture"));

    public void SetAmbientOcclusionTexture(string filename) => RubyApi.rb_funcallv(Value, "ao_texture=", filename);

    public bool MetalnessEnabled
    {
        get => RubyApi.rb_funcallv(Value, "metalness_enabled?");
        set => RubyApi.rb_funcallv(Value, "metalness_enabled=", value);
    }

    public double MetallicFactor
    {
        get => RubyApi.rb_funcallv(Value, "metallic_factor");
        set => RubyApi.rb_funcallv(Value, "metallic_factor=", value);
    }

    public ITexture MetallicTexture => Entity.Create<ITexture>(RubyApi.rb_funcallv(Value, "metallic_texture"));

    public void SetMetallicTexture(string filename) => RubyApi.rb_funcallv(Value, "metallic_texture=", filename);

    public bool NormalEnabled => RubyApi.rb_funcallv(Value, "normal_enabled?");

    public double NormalScale
    {
        get => RubyApi.rb_funcallv(Value, "normal_scale");
        set => RubyApi.rb_funcallv(Value, "normal_scale=", value);
    }

    public NormalStyle NormalStyle
    {
        get => (NormalStyle)(int)RubyApi.rb_funcallv(Value, "normal_style");
        set => RubyApi.rb_funcallv(Value, "normal_style=", (int)value);
    }

    public ITexture NormalTexture => Entity.Create<ITexture>(RubyApi.rb_funcallv(Value, "normal_texture"));

    public void SetNormalTexture(string filename) => RubyApi.rb_funcallv(Value, "normal_texture=", filename);

    /// <summary>
    /// imageRep must be the concrete ImageRep type, or the cast throws InvalidCastException; the
    /// same holds for SetRoughnessTexture.
    /// </summary>
    public void SetNormalTexture(IImageRep imageRep) => RubyApi.rb_funcallv(Value, "normal_texture=", ((ImageRep)imageRep).Value);

    public bool RoughnessEnabled
    {
        get => RubyApi.rb_funcallv(Value, "roughness_enabled?");
        set => RubyApi.rb_funcallv(Value, "roughness_enabled=", value);
    }

    public double RoughnessFactor
    {
        get => RubyApi.rb_funcallv(Value, "roughness_factor");
        set => RubyApi.rb_funcallv(Value, "roughness_factor=", value);
    }

    public ITexture RoughnessTexture => Entity.Create<ITexture>(RubyApi.rb_funcallv(Value, "roughness_texture"));

    public void SetRoughnessTexture(string filename) => RubyApi.rb_funcallv(Value, "roughness_texture=", filename);

    public void SetRoughnessTexture(IImageRep imageRep) => RubyApi.rb_funcallv(Value, "roughness_texture=", ((ImageRep)imageRep).Value);
}
