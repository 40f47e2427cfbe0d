/*
 * Wraps one native material handle as an IMaterial, and most properties call the SketchUp C API
 * again on every read, so reads follow the live model and store no copies. The constructor turns
 * the handle into an entity handle for the NativeEntity base and keeps the material handle for all
 * later queries. Texture getters map a zero texture handle to null, and otherwise build a new
 * NativeTexture tied to the shared model and to this material. Every setter and Set method throws
 * NotSupportedException. ColorizeType is the only writable member, and its value stays on the
 * managed object.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

using Eltador.Sketchup.SketchupApi.Sketchup;

using GlmSharp;
using System;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeMaterial : NativeEntity, IMaterial
{
    /// <summary>
    /// Material handle passed by value into every native call; it is set once in the constructor
    /// and never changes.
    /// </summary>
    private readonly MaterialRef _handle;

    /// <summary>
    /// Holds the native material reference as a single pointer-sized field, so it can pass to and
    /// from the C API by value.
    /// </summary>
    public readonly struct MaterialRef
    {
        public IntPtr Handle { get; init; }
    }

#pragma warning disable SYSLIB1054

    /// <summary>
    /// SYSLIB1054 is suppressed for this DllImport declaration. ExactSpelling makes the runtime
    /// bind to exactly this entry point name, without probing for suffixed variants.
    /// </summary>
    [DllImport("SketchUpAPI", EntryPoint = "SUMaterialToEntity", ExactSpelling = true)]
    private static extern EntityRef ToEntity(MaterialRef material);

    /// <summary>
    /// The string comes back through StringRefMarshaller on a by-ref parameter, which the Name
    /// getter seeds with null.
    /// </summary>
    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetName")]
    private static partial SUResult GetName(MaterialRef material,
        [MarshalUsing(typeof(StringRefMarshaller))] ref string name);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetColor")]
    private static partial SUResult GetColor(MaterialRef material, out SUColor color);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetTexture")]
    private static partial SUResult GetTexture(MaterialRef material, out NativeTexture.TextureRef texture);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetOpacity")]
    private static partial SUResult GetOpacity(MaterialRef material, out double alpha);

    /// <summary>
    /// Source-generated imports require bool marshalling to be stated. I1 reads the native flag as
    /// a single byte, as in every Is... import below.
    /// </summary>
    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetUseOpacity")]
    private static partial SUResult GetUseOpacity(MaterialRef material, [MarshalAs(UnmanagedType.I1)] out bool useOpacity);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetType")]
    private static partial SUResult GetType(MaterialRef material, out SUMaterialType type);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetWorkflow")]
    private static partial SUResult GetWorkflow(MaterialRef material, out SUMaterialWorkflow type);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialIsAOEnabled")]
    private static partial SUResult GetIsAmbientOcclusionEnabled(MaterialRef material,
        [MarshalAs(UnmanagedType.I1)] out bool enabled);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetAOStrength")]
    private static partial SUResult GetAmbientOcclusionStrength(MaterialRef material, out double strength);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetAOTexture")]
    private static partial SUResult GetAmbientOcclusionTexture(MaterialRef material, out NativeTexture.TextureRef texture);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialIsMetalnessEnabled")]
    private static partial SUResult GetIsMetalnessEnabled(MaterialRef material,
        [MarshalAs(UnmanagedType.I1)] out bool enabled);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetMetallicFactor")]
    private static partial SUResult GetMetallicFactor(MaterialRef material, out double factor);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetMetallicTexture")]
    private static partial SUResult GetMetallicTexture(MaterialRef material,
        out NativeTexture.TextureRef texture);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialIsNormalEnabled")]
    private static partial SUResult GetIsNormalEnabled(MaterialRef material,
        [MarshalAs(UnmanagedType.I1)] out bool enabled);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetNormalScale")]
    private static partial SUResult GetNormalScale(MaterialRef material, out double scale);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetNormalStyle")]
    private static partial SUResult GetNormalStyle(MaterialRef material, out SUMaterialNormalMapStyle style);
    
    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetNormalTexture")]
    private static partial SUResult GetNormalTexture(MaterialRef material,
        out NativeTexture.TextureRef texture);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialIsRoughnessEnabled")]
    private static partial SUResult GetIsRoughnessEnabled(MaterialRef material,
        [MarshalAs(UnmanagedType.I1)] out bool enabled);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetRoughnessFactor")]
    private static partial SUResult GetRoughnessFactor(MaterialRef material, out double factor);
    
    [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetRoughnessTexture")]
    private static partial SUResult GetRoughnessTexture(MaterialRef material,
        out NativeTexture.TextureRef texture);

#pragma warning restore SYSLIB1054

    /// <summary>
    /// ToEntity runs inside the base constructor call, before _handle is assigned, so the base gets
    /// the entity view of the same native object. The parent argument is passed through unchanged.
    /// </summary>
    public NativeMaterial(NativeSketchupModel model, MaterialRef handle, IEntity parent)
        : base(model, ToEntity(handle), parent)
    {
        _handle = handle;
    }


    public double Alpha
    {
        get
        {
            // Opacity comes straight from the native call; UsesAlpha separately reports whether
            // the material applies it.
            GetOpacity(_handle, out var alpha);
            return alpha;
        }
        // Materials are read-only through this wrapper, so every setter throws.
        set => throw new NotSupportedException();
    }

    public gvec4<byte> Color
    {
        get
        {
            // Channels are copied in R, G, B, A order; for example, native (255, 128, 0, 255)
            // becomes gvec4<byte>(255, 128, 0, 255).
            GetColor(_handle, out var color);
            return new gvec4<byte>(color.R, color.G, color.B, color.A);
        }

        set => throw new NotSupportedException();
    }

    public MaterialType MaterialType
    {
        get
        {
            // The native type value is returned directly, with no translation step here.
            GetType(_handle, out var type);
            return (MaterialType)type;
        }
    }

    /// <summary>
    /// Plain auto-property that is never read from or written to the native material, so each new
    /// wrapper starts at the default value.
    /// </summary>
    public ColorizeType ColorizeType { get; set; }

    public double[] ColorizeDeltas => throw new NotSupportedException();

    public string Name
    {
        get
        {
            // Starts as null and is passed by ref, so the marshaller can hand back the managed
            // string it builds.
            string name = null;
            GetName(_handle, ref name);
            return name;
        }
    }

    /// <summary>
    /// No separate display name is fetched; the native name is reused.
    /// </summary>
    public string DisplayName => Name;

    public ITexture Texture
    {
        get
        {
            GetTexture(_handle, out var texRef);
            // A zero handle means the material has no texture and maps to null. Otherwise each
            // read creates a new wrapper, so two reads return distinct objects for the same native
            // texture.
            return texRef.Handle == 0 ? null : new NativeTexture(NativeModel, texRef, this);
        }
    }

    public bool UsesAlpha
    {
        get
        {
            GetUseOpacity(_handle, out var useOpacity);
            return useOpacity;
        }
    }

    public void SetTexture(string filename)
    {
        throw new NotSupportedException();
    }

    public WorkflowType Workflow
    {
        get
        {
            // As with MaterialType, the native workflow value is returned directly.
            GetWorkflow(_handle, out var type);
            return type;
        }
    }

    public bool AmbientOcclusionEnabled
    {
        get
        {
            // The enabled flag is read independently of AmbientOcclusionStrength and
            // AmbientOcclusionTexture, so callers decide whether those apply.
            GetIsAmbientOcclusionEnabled(_handle, out var enabled);
            return enabled;
        }
    }

    public double AmbientOcclusionStrength
    {
        get
        {
            GetAmbientOcclusionStrength(_handle, out var strength);
            return strength;
        }
        set => throw new NotSupportedException();
    }

    public ITexture AmbientOcclusionTexture
    {
        get
        {
            GetAmbientOcclusionTexture(_handle, out var texRef);
            // Same zero-means-null rule and per-read wrapper as Texture.
            return texRef.Handle == 0 ? null : new NativeTexture(NativeModel, texRef, this);
        }
    }

    public void SetAmbientOcclusionTexture(string filename)
    {
        throw new NotSupportedException();
    }

    public bool MetalnessEnabled
    {
        get
        {
            GetIsMetalnessEnabled(_handle, out var enabled);
            return enabled;
        }
        set => throw new NotSupportedException();
    }

    public double MetallicFactor
    {
        get
        {
            GetMetallicFactor(_handle, out var factor);
            return factor;
        }
        set => throw new NotSupportedException();
    }

    public ITexture MetallicTexture
    {
        get
        {
            GetMetallicTexture(_handle, out var texRef);
            // Same zero-means-null rule and per-read wrapper as Texture.
            return texRef.Handle == 0 ? null : new NativeTexture(NativeModel, texRef, this);
        }
    }

    public void SetMetallicTexture(string filename)
    {
        throw new NotSupportedException();
    }

    public bool NormalEnabled
    {
        get
        {
            GetIsNormalEnabled(_handle, out var enabled);
            return enabled;
        }
    }

    public double NormalScale
    {
        get
        {
            GetNormalScale(_handle, out var scale);
            return scale;
        }
        set => throw new NotSupportedException();
    }

    public NormalStyle NormalStyle
    {
        get
        {
            GetNormalStyle(_handle, out var style);
            return style;
        }
        set => throw new NotSupportedException();
    }

    public ITexture NormalTexture
    {
        get
        {
            GetNormalTexture(_handle, out var texRef);
            // Same zero-means-null rule and per-read wrapper as Texture.
            return texRef.Handle == 0 ? null : new NativeTexture(NativeModel, texRef, this);
        }
    }

    public void SetNormalTexture(string filename)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The IImageRep overloads are unsupported, just like the filename ones.
    /// </summary>
    public void SetNormalTexture(IImageRep imageRep)
    {
        throw new NotSupportedException();
    }

    public bool RoughnessEnabled
    {
        get
        {
            GetIsRoughnessEnabled(_handle, out var enabled);
            return enabled;
        }
        set => throw new NotSupportedException();
    }

    public double RoughnessFactor
    {
        get
        {
            GetRoughnessFactor(_handle, out var factor);
            return factor;
        }
        set => throw new NotSupportedException();
    }

    public ITexture RoughnessTexture
    {
        get
        {
            GetRoughnessTexture(_handle, out var texRef);
            // Same zero-means-null rule and per-read wrapper as Texture.
            return texRef.Handle == 0 ? null : new NativeTexture(NativeModel, texRef, this);
        }
    }

    public void SetRoughnessTexture(string filename)
    {
        throw new NotSupportedException();
    }

    public void SetRoughnessTexture(IImageRep imageRep)
    {
        throw new NotSupportedException();
    }
}
