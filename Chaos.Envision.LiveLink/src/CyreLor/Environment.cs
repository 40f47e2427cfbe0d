/*
 * Holds one flat record of scene environment settings (exposure, sun, sky, clouds, fog, grading,
 * style and quality) and converts it to and from the protocol buffers wire format. Callers set
 * plain properties, and WriteTo and MergeFrom(CodedInputStream) hand the work to the library,
 * which calls back into InternalWriteTo and InternalMergeFrom to emit or read each field by its
 * tag. Every field treats its default as unset: false, 0, an empty string, the enum member given
 * as its initial value, or a null SunTransform. Writing, sizing, hashing and merging all skip
 * unset fields. CalculateSize must agree byte for byte with InternalWriteTo, and both must use the
 * same tags that InternalMergeFrom switches on. Fields the reader does not recognise are kept in
 * _unknownFields and written back out, so they survive a read and write cycle.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CyreLor {
#region Messages
/// <summary>
/// Defines the properties of an environment.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class Environment : pb::IMessage<Environment>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser for the type. Its factory builds an empty instance through the parameterless
  /// constructor, and the library then fills that instance through InternalMergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<Environment> _parser = new pb::MessageParser<Environment>(() => new Environment());
  /// <summary>
  /// Holds fields read from input whose tags match no case in InternalMergeFrom. It stays null
  /// until the first such field arrives, and every use below either checks for that null or passes
  /// it to an UnknownFieldSet helper.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<Environment> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Finds this type's descriptor by position 17 in the reflection descriptor's message list, so
    // that index must stay in step with the order of messages in the descriptor. Reflection-driven
    // code such as the JsonFormatter call in ToString reads field names and types through it.
    get { return global::CyreLor.SceneModelReflection.Descriptor.MessageTypes[17]; }
  }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    // Explicit interface member, so callers that hold only an IMessage reach the same static
    // descriptor.
    get { return Descriptor; }
  }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public Environment() {
  }

    /// <summary>
    /// Copy constructor behind Clone. Scalars and enums are copied by value, and the string
    /// reference is shared, which is enough because .NET strings are immutable. SunTransform is
    /// cloned, so a later edit to either copy's transform does not reach the other, and a null
    /// transform stays null. Unknown fields are cloned in the same way.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public Environment(Environment other) : this() {
    autoExposureOn_ = other.autoExposureOn_;
    exposureBrightness_ = other.exposureBrightness_;
    lightBrightness_ = other.lightBrightness_;
    sunPower_ = other.sunPower_;
    sunTransform_ = other.sunTransform_ != null ? other.sunTransform_.Clone() : null;
    shadowSharpness_ = other.shadowSharpness_;
    horizonSource_ = other.horizonSource_;
    horizonFile_ = other.horizonFile_;
    skyboxType_ = other.skyboxType_;
    horizonRotation_ = other.horizonRotation_;
    horizonWhiteBackground_ = other.horizonWhiteBackground_;
    brightnessNormalization_ = other.brightnessNormalization_;
    cloudDensity_ = other.cloudDensity_;
    cloudVariety_ = other.cloudVariety_;
    cloudCirrusAmount_ = other.cloudCirrusAmount_;
    cloudX_ = other.cloudX_;
    cloudY_ = other.cloudY_;
    useEnvironmentFog_ = other.useEnvironmentFog_;
    fogDensity_ = other.fogDensity_;
    fogHeight_ = other.fogHeight_;
    vignetteIntensity_ = other.vignetteIntensity_;
    colorTemperature_ = other.colorTemperature_;
    saturation_ = other.saturation_;
    tonemapHighlights_ = other.tonemapHighlights_;
    dofStrength_ = other.dofStrength_;
    renderingStyle_ = other.renderingStyle_;
    polystyrolTransmission_ = other.polystyrolTransmission_;
    outlineThickness_ = other.outlineThickness_;
    qualityLevel_ = other.qualityLevel_;
    photometricScale_ = other.photometricScale_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

    /// <summary>
    /// Returns a deep copy through the copy constructor. Changing the clone, including its
    /// SunTransform, leaves this instance unchanged.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public Environment Clone() {
    return new Environment(this);
  }

  /// <summary>Field number for the "auto_exposure_on" field.</summary>
  public const int AutoExposureOnFieldNumber = 1;
  /// <summary>
  /// All the boolean fields here follow one rule: false is the unset value, so false is never
  /// written, never hashed and never merged in from another message. Only true goes on the wire, as
  /// the one-byte tag 8 (field 1, wire type 0) followed by one value byte.
  /// </summary>
  private bool autoExposureOn_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool AutoExposureOn {
    get { return autoExposureOn_; }
    set {
      autoExposureOn_ = value;
    }
  }

  /// <summary>Field number for the "exposure_brightness" field.</summary>
  public const int ExposureBrightnessFieldNumber = 2;
  /// <summary>
  /// Like every float field in this type, 0 counts as unset. It is not written and adds nothing to
  /// the hash, and MergeFrom cannot use it to clear a value that is already set. Because -0.0
  /// compares equal to 0F, it is also skipped on writing and reads back as +0.0. On the wire this
  /// field is tag 21, that is (2 &lt;&lt; 3) | 5 for fixed 32-bit, followed by four little-endian
  /// bytes.
  /// </summary>
  private float exposureBrightness_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float ExposureBrightness {
    get { return exposureBrightness_; }
    set {
      exposureBrightness_ = value;
    }
  }

  /// <summary>Field number for the "light_brightness" field.</summary>
  public const int LightBrightnessFieldNumber = 3;
  private float lightBrightness_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float LightBrightness {
    get { return lightBrightness_; }
    set {
      lightBrightness_ = value;
    }
  }

  /// <summary>Field number for the "sun_power" field.</summary>
  public const int SunPowerFieldNumber = 4;
  private float sunPower_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float SunPower {
    get { return sunPower_; }
    set {
      sunPower_ = value;
    }
  }

  /// <summary>Field number for the "sun_transform" field.</summary>
  public const int SunTransformFieldNumber = 5;
  /// <summary>
  /// This is the only message-typed field and the only one whose presence is tracked. Null means
  /// absent, and any non-null instance is written even if all of its own fields are defaults. The
  /// setter stores the reference it is given, so the caller and this message share that instance
  /// until Clone is used.
  /// </summary>
  private global::CyreLor.ApiTransform sunTransform_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::CyreLor.ApiTransform SunTransform {
    get { return sunTransform_; }
    set {
      sunTransform_ = value;
    }
  }

  /// <summary>Field number for the "shadow_sharpness" field.</summary>
  public const int ShadowSharpnessFieldNumber = 6;
  private float shadowSharpness_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float ShadowSharpness {
    get { return shadowSharpness_; }
    set {
      shadowSharpness_ = value;
    }
  }

  /// <summary>Field number for the "horizon_source" field.</summary>
  public const int HorizonSourceFieldNumber = 7;
  /// <summary>
  /// Enum fields start at the member named here, and that member is their unset value. It is never
  /// written, never hashed, and MergeFrom never copies it over an existing value.
  /// </summary>
  private global::CyreLor.HorizonSource horizonSource_ = global::CyreLor.HorizonSource.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::CyreLor.HorizonSource HorizonSource {
    get { return horizonSource_; }
    set {
      horizonSource_ = value;
    }
  }

  /// <summary>Field number for the "horizon_file" field.</summary>
  public const int HorizonFileFieldNumber = 8;
    /// <summary>
    /// Starts empty rather than null, so the Length checks in writing, sizing, hashing and merging
    /// need no null test. An empty value is treated as unset and is not written.
    /// </summary>
    private string horizonFile_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string HorizonFile {
    get { return horizonFile_; }
    set {
      // CheckNotNull throws ArgumentNullException for null, which keeps the non-null rule that
      // every HorizonFile.Length check in this type relies on.
      horizonFile_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "skybox_type" field.</summary>
  public const int SkyboxTypeFieldNumber = 9;
  private global::CyreLor.SkyboxType skyboxType_ = global::CyreLor.SkyboxType.Spherical;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::CyreLor.SkyboxType SkyboxType {
    get { return skyboxType_; }
    set {
      skyboxType_ = value;
    }
  }

  /// <summary>Field number for the "horizon_rotation" field.</summary>
  public const int HorizonRotationFieldNumber = 10;
  private float horizonRotation_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float HorizonRotation {
    get { return horizonRotation_; }
    set {
      horizonRotation_ = value;
    }
  }

  /// <summary>Field number for the "horizon_white_background" field.</summary>
  public const int HorizonWhiteBackgroundFieldNumber = 11;
  private bool horizonWhiteBackground_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HorizonWhiteBackground {
    get { return horizonWhiteBackground_; }
    set {
      horizonWhiteBackground_ = value;
    }
  }

  /// <summary>Field number for the "brightness_normalization" field.</summary>
  public const int BrightnessNormalizationFieldNumber = 12;
  private float brightnessNormalization_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float BrightnessNormalization {
    get { return brightnessNormalization_; }
    set {
      brightnessNormalization_ = value;
    }
  }

  /// <summary>Field number for the "cloud_density" field.</summary>
  public const int CloudDensityFieldNumber = 13;
  private float cloudDensity_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float CloudDensity {
    get { return cloudDensity_; }
    set {
      cloudDensity_ = value;
    }
  }

  /// <summary>Field number for the "cloud_variety" field.</summary>
  public const int CloudVarietyFieldNumber = 14;
  private float cloudVariety_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float CloudVariety {
    get { return cloudVariety_; }
    set {
      cloudVariety_ = value;
    }
  }

  /// <summary>Field number for the "cloud_cirrus_amount" field.</summary>
  public const int CloudCirrusAmountFieldNumber = 15;
  private float cloudCirrusAmount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float CloudCirrusAmount {
    get { return cloudCirrusAmount_; }
    set {
      cloudCirrusAmount_ = value;
    }
  }

  /// <summary>Field number for the "cloud_x" field.</summary>
  public const int CloudXFieldNumber = 16;
  /// <summary>
  /// Field 16 is the first whose tag no longer fits in one byte. (16 &lt;&lt; 3) | 5 = 133, and as
  /// a varint that becomes the bytes 133 and 1. For the same reason, fields 16 to 30 add 2 rather
  /// than 1 for the tag in CalculateSize.
  /// </summary>
  private float cloudX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float CloudX {
    get { return cloudX_; }
    set {
      cloudX_ = value;
    }
  }

  /// <summary>Field number for the "cloud_y" field.</summary>
  public const int CloudYFieldNumber = 17;
  private float cloudY_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float CloudY {
    get { return cloudY_; }
    set {
      cloudY_ = value;
    }
  }

  /// <summary>Field number for the "use_environment_fog" field.</summary>
  public const int UseEnvironmentFogFieldNumber = 18;
  private bool useEnvironmentFog_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool UseEnvironmentFog {
    get { return useEnvironmentFog_; }
    set {
      useEnvironmentFog_ = value;
    }
  }

  /// <summary>Field number for the "fog_density" field.</summary>
  public const int FogDensityFieldNumber = 19;
  private float fogDensity_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float FogDensity {
    get { return fogDensity_; }
    set {
      fogDensity_ = value;
    }
  }

  /// <summary>Field number for the "fog_height" field.</summary>
  public const int FogHeightFieldNumber = 20;
  private float fogHeight_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float FogHeight {
    get { return fogHeight_; }
    set {
      fogHeight_ = value;
    }
  }

  /// <summary>Field number for the "vignette_intensity" field.</summary>
  public const int VignetteIntensityFieldNumber = 21;
  private float vignetteIntensity_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float VignetteIntensity {
    get { return vignetteIntensity_; }
    set {
      vignetteIntensity_ = value;
    }
  }

  /// <summary>Field number for the "color_temperature" field.</summary>
  public const int ColorTemperatureFieldNumber = 22;
  private float colorTemperature_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float ColorTemperature {
    get { return colorTemperature_; }
    set {
      colorTemperature_ = value;
    }
  }

  /// <summary>Field number for the "saturation" field.</summary>
  public const int SaturationFieldNumber = 23;
  private float saturation_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float Saturation {
    get { return saturation_; }
    set {
      saturation_ = value;
    }
  }

  /// <summary>Field number for the "tonemap_highlights" field.</summary>
  public const int TonemapHighlightsFieldNumber = 24;
  private float tonemapHighlights_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float TonemapHighlights {
    get { return tonemapHighlights_; }
    set {
      tonemapHighlights_ = value;
    }
  }

  /// <summary>Field number for the "dof_strength" field.</summary>
  public const int DofStrengthFieldNumber = 25;
  private float dofStrength_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float DofStrength {
    get { return dofStrength_; }
    set {
      dofStrength_ = value;
    }
  }

  /// <summary>Field number for the "rendering_style" field.</summary>
  public const int RenderingStyleFieldNumber = 26;
  /// <summary>
  /// Field 26 is an enum past field 15, so its varint tag (26 &lt;&lt; 3) | 0 = 208 is written as
  /// the two bytes 208 and 1, and its size counts 2 tag bytes plus the enum's varint length.
  /// </summary>
  private global::CyreLor.RenderingStyle renderingStyle_ = global::CyreLor.RenderingStyle.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::CyreLor.RenderingStyle RenderingStyle {
    get { return renderingStyle_; }
    set {
      renderingStyle_ = value;
    }
  }

  /// <summary>Field number for the "polystyrol_transmission" field.</summary>
  public const int PolystyrolTransmissionFieldNumber = 27;
  private float polystyrolTransmission_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float PolystyrolTransmission {
    get { return polystyrolTransmission_; }
    set {
      polystyrolTransmission_ = value;
    }
  }

  /// <summary>Field number for the "outline_thickness" field.</summary>
  public const int OutlineThicknessFieldNumber = 28;
  private float outlineThickness_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float OutlineThickness {
    get { return outlineThickness_; }
    set {
      outlineThickness_ = value;
    }
  }

  /// <summary>Field number for the "quality_level" field.</summary>
  public const int QualityLevelFieldNumber = 29;
  private global::CyreLor.QualityLevel qualityLevel_ = global::CyreLor.QualityLevel.Draft;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::CyreLor.QualityLevel QualityLevel {
    get { return qualityLevel_; }
    set {
      qualityLevel_ = value;
    }
  }

  /// <summary>Field number for the "photometric_scale" field.</summary>
  public const int PhotometricScaleFieldNumber = 30;
  /// <summary>
  /// Field 30 is the highest number here. Its tag (30 &lt;&lt; 3) | 5 = 245 goes out as the bytes
  /// 245 and 1, and it arrives as case 245 in InternalMergeFrom.
  /// </summary>
  private float photometricScale_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public float PhotometricScale {
    get { return photometricScale_; }
    set {
      photometricScale_ = value;
    }
  }

    /// <summary>
    /// An argument that is not an Environment becomes null through the as cast, so it compares
    /// unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as Environment);
  }

    /// <summary>
    /// Compares field by field and returns at the first difference. Float fields use
    /// BitwiseSingleEqualityComparer, which compares the raw 32 bits. Unlike ==, it counts two NaNs
    /// with the same bits as equal and counts 0.0 and -0.0 as different. SunTransform goes through
    /// object.Equals, so two nulls match and a null never matches a non-null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(Environment other) {
    // The null and self checks run before any field is read. Null is never equal, and the same
    // instance is equal without comparing fields.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (AutoExposureOn != other.AutoExposureOn) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(ExposureBrightness, other.ExposureBrightness)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(LightBrightness, other.LightBrightness)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(SunPower, other.SunPower)) return false;
    if (!object.Equals(SunTransform, other.SunTransform)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(ShadowSharpness, other.ShadowSharpness)) return false;
    if (HorizonSource != other.HorizonSource) return false;
    if (HorizonFile != other.HorizonFile) return false;
    if (SkyboxType != other.SkyboxType) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(HorizonRotation, other.HorizonRotation)) return false;
    if (HorizonWhiteBackground != other.HorizonWhiteBackground) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(BrightnessNormalization, other.BrightnessNormalization)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CloudDensity, other.CloudDensity)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CloudVariety, other.CloudVariety)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CloudCirrusAmount, other.CloudCirrusAmount)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CloudX, other.CloudX)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CloudY, other.CloudY)) return false;
    if (UseEnvironmentFog != other.UseEnvironmentFog) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(FogDensity, other.FogDensity)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(FogHeight, other.FogHeight)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(VignetteIntensity, other.VignetteIntensity)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(ColorTemperature, other.ColorTemperature)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Saturation, other.Saturation)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(TonemapHighlights, other.TonemapHighlights)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(DofStrength, other.DofStrength)) return false;
    if (RenderingStyle != other.RenderingStyle) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(PolystyrolTransmission, other.PolystyrolTransmission)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(OutlineThickness, other.OutlineThickness)) return false;
    if (QualityLevel != other.QualityLevel) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(PhotometricScale, other.PhotometricScale)) return false;
    // Binds to the static object.Equals, so two null unknown-field sets count as equal. Because
    // unknown fields take part, two messages with identical known values can still compare
    // unequal.
    return Equals(_unknownFields, other._unknownFields);
  }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each field that differs from its unset value, so
    /// defaults add nothing. Equal messages get equal hashes because each float hash comes from the
    /// same bitwise comparer that Equals uses. For example, a message with only AutoExposureOn set
    /// to true hashes to 1 ^ true.GetHashCode(), which is 1 ^ 1 = 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    if (AutoExposureOn != false) hash ^= AutoExposureOn.GetHashCode();
    if (ExposureBrightness != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(ExposureBrightness);
    if (LightBrightness != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(LightBrightness);
    if (SunPower != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(SunPower);
    if (sunTransform_ != null) hash ^= SunTransform.GetHashCode();
    if (ShadowSharpness != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(ShadowSharpness);
    if (HorizonSource != global::CyreLor.HorizonSource.None) hash ^= HorizonSource.GetHashCode();
    if (HorizonFile.Length != 0) hash ^= HorizonFile.GetHashCode();
    if (SkyboxType != global::CyreLor.SkyboxType.Spherical) hash ^= SkyboxType.GetHashCode();
    if (HorizonRotation != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(HorizonRotation);
    if (HorizonWhiteBackground != false) hash ^= HorizonWhiteBackground.GetHashCode();
    if (BrightnessNormalization != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(BrightnessNormalization);
    if (CloudDensity != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CloudDensity);
    if (CloudVariety != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CloudVariety);
    if (CloudCirrusAmount != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CloudCirrusAmount);
    if (CloudX != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CloudX);
    if (CloudY != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CloudY);
    if (UseEnvironmentFog != false) hash ^= UseEnvironmentFog.GetHashCode();
    if (FogDensity != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(FogDensity);
    if (FogHeight != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(FogHeight);
    if (VignetteIntensity != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(VignetteIntensity);
    if (ColorTemperature != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(ColorTemperature);
    if (Saturation != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Saturation);
    if (TonemapHighlights != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(TonemapHighlights);
    if (DofStrength != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(DofStrength);
    if (RenderingStyle != global::CyreLor.RenderingStyle.None) hash ^= RenderingStyle.GetHashCode();
    if (PolystyrolTransmission != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(PolystyrolTransmission);
    if (OutlineThickness != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(OutlineThickness);
    if (QualityLevel != global::CyreLor.QualityLevel.Draft) hash ^= QualityLevel.GetHashCode();
    if (PhotometricScale != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(PhotometricScale);
    // Unknown fields add to the hash only when some were read, which matches Equals taking them
    // into account.
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Renders the message as JSON diagnostic text through JsonFormatter.ToDiagnosticString. The
    // DebuggerDisplay attribute on the class shows this same text, without quotes.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // Hands the stream to the library, which calls InternalWriteTo below.
    output.WriteRawMessage(this);
  }

    /// <summary>
    /// Writes each set field as its precomputed tag and then its value, in field-number order, and
    /// appends the kept unknown fields at the end. A tag byte is (field number &lt;&lt; 3) | wire
    /// type. For example, 8 is field 1 as a varint, 42 is field 5 length-delimited, and 56 is field
    /// 7 as a varint. Every condition and tag here must match CalculateSize, whose result must
    /// equal the bytes written, and the case labels in InternalMergeFrom.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (AutoExposureOn != false) {
      output.WriteRawTag(8);
      output.WriteBool(AutoExposureOn);
    }
    if (ExposureBrightness != 0F) {
      output.WriteRawTag(21);
      output.WriteFloat(ExposureBrightness);
    }
    if (LightBrightness != 0F) {
      output.WriteRawTag(29);
      output.WriteFloat(LightBrightness);
    }
    if (SunPower != 0F) {
      output.WriteRawTag(37);
      output.WriteFloat(SunPower);
    }
    if (sunTransform_ != null) {
      output.WriteRawTag(42);
      // WriteMessage puts the nested message's length before its bytes, so a reader can tell where
      // the transform ends and the next tag begins.
      output.WriteMessage(SunTransform);
    }
    if (ShadowSharpness != 0F) {
      output.WriteRawTag(53);
      output.WriteFloat(ShadowSharpness);
    }
    if (HorizonSource != global::CyreLor.HorizonSource.None) {
      output.WriteRawTag(56);
      // The enum is written as its int value in varint form, so a value with no named member is
      // still written unchanged.
      output.WriteEnum((int) HorizonSource);
    }
    if (HorizonFile.Length != 0) {
      output.WriteRawTag(66);
      output.WriteString(HorizonFile);
    }
    if (SkyboxType != global::CyreLor.SkyboxType.Spherical) {
      output.WriteRawTag(72);
      output.WriteEnum((int) SkyboxType);
    }
    if (HorizonRotation != 0F) {
      output.WriteRawTag(85);
      output.WriteFloat(HorizonRotation);
    }
    if (HorizonWhiteBackground != false) {
      output.WriteRawTag(88);
      output.WriteBool(HorizonWhiteBackground);
    }
    if (BrightnessNormalization != 0F) {
      output.WriteRawTag(101);
      output.WriteFloat(BrightnessNormalization);
    }
    if (CloudDensity != 0F) {
      output.WriteRawTag(109);
      output.WriteFloat(CloudDensity);
    }
    if (CloudVariety != 0F) {
      output.WriteRawTag(117);
      output.WriteFloat(CloudVariety);
    }
    if (CloudCirrusAmount != 0F) {
      output.WriteRawTag(125);
      output.WriteFloat(CloudCirrusAmount);
    }
    if (CloudX != 0F) {
      // The two-argument WriteRawTag emits both varint bytes of the tag in the order given, low
      // seven bits first.
      output.WriteRawTag(133, 1);
      output.WriteFloat(CloudX);
    }
    if (CloudY != 0F) {
      output.WriteRawTag(141, 1);
      output.WriteFloat(CloudY);
    }
    if (UseEnvironmentFog != false) {
      output.WriteRawTag(144, 1);
      output.WriteBool(UseEnvironmentFog);
    }
    if (FogDensity != 0F) {
      output.WriteRawTag(157, 1);
      output.WriteFloat(FogDensity);
    }
    if (FogHeight != 0F) {
      output.WriteRawTag(165, 1);
      output.WriteFloat(FogHeight);
    }
    if (VignetteIntensity != 0F) {
      output.WriteRawTag(173, 1);
      output.WriteFloat(VignetteIntensity);
    }
    if (ColorTemperature != 0F) {
      output.WriteRawTag(181, 1);
      output.WriteFloat(ColorTemperature);
    }
    if (Saturation != 0F) {
      output.WriteRawTag(189, 1);
      output.WriteFloat(Saturation);
    }
    if (TonemapHighlights != 0F) {
      output.WriteRawTag(197, 1);
      output.WriteFloat(TonemapHighlights);
    }
    if (DofStrength != 0F) {
      output.WriteRawTag(205, 1);
      output.WriteFloat(DofStrength);
    }
    if (RenderingStyle != global::CyreLor.RenderingStyle.None) {
      output.WriteRawTag(208, 1);
      output.WriteEnum((int) RenderingStyle);
    }
    if (PolystyrolTransmission != 0F) {
      output.WriteRawTag(221, 1);
      output.WriteFloat(PolystyrolTransmission);
    }
    if (OutlineThickness != 0F) {
      output.WriteRawTag(229, 1);
      output.WriteFloat(OutlineThickness);
    }
    if (QualityLevel != global::CyreLor.QualityLevel.Draft) {
      output.WriteRawTag(232, 1);
      output.WriteEnum((int) QualityLevel);
    }
    if (PhotometricScale != 0F) {
      output.WriteRawTag(245, 1);
      output.WriteFloat(PhotometricScale);
    }
    // Unknown fields are written after all known ones, so bytes this type could not read are
    // passed on unchanged.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

    /// <summary>
    /// Adds up the exact number of bytes InternalWriteTo will produce, using the same skip
    /// conditions. Each entry is tag bytes plus value bytes. Fields 1 to 15 take one tag byte and
    /// fields 16 to 30 take two, floats always take 4 value bytes and bools take 1. For example,
    /// with only AutoExposureOn = true and CloudX = 1.5 set, the size is (1 + 1) + (2 + 4) = 8.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (AutoExposureOn != false) {
      size += 1 + 1;
    }
    if (ExposureBrightness != 0F) {
      size += 1 + 4;
    }
    if (LightBrightness != 0F) {
      size += 1 + 4;
    }
    if (SunPower != 0F) {
      size += 1 + 4;
    }
    if (sunTransform_ != null) {
      // ComputeMessageSize counts the nested message's varint length prefix as well as its body,
      // which matches the length-first layout WriteMessage produces.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(SunTransform);
    }
    if (ShadowSharpness != 0F) {
      size += 1 + 4;
    }
    if (HorizonSource != global::CyreLor.HorizonSource.None) {
      // An enum's size depends on its value because it is a varint. Values 0 to 127 take 1 byte,
      // larger ones take more, and a negative value takes 10.
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) HorizonSource);
    }
    if (HorizonFile.Length != 0) {
      // ComputeStringSize counts the UTF-8 byte length plus its varint prefix, not the char count,
      // so non-ASCII text costs more bytes than Length suggests.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(HorizonFile);
    }
    if (SkyboxType != global::CyreLor.SkyboxType.Spherical) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) SkyboxType);
    }
    if (HorizonRotation != 0F) {
      size += 1 + 4;
    }
    if (HorizonWhiteBackground != false) {
      size += 1 + 1;
    }
    if (BrightnessNormalization != 0F) {
      size += 1 + 4;
    }
    if (CloudDensity != 0F) {
      size += 1 + 4;
    }
    if (CloudVariety != 0F) {
      size += 1 + 4;
    }
    if (CloudCirrusAmount != 0F) {
      size += 1 + 4;
    }
    if (CloudX != 0F) {
      // The 2 here is the two-byte tag 133, 1 that field 16 needs.
      size += 2 + 4;
    }
    if (CloudY != 0F) {
      size += 2 + 4;
    }
    if (UseEnvironmentFog != false) {
      size += 2 + 1;
    }
    if (FogDensity != 0F) {
      size += 2 + 4;
    }
    if (FogHeight != 0F) {
      size += 2 + 4;
    }
    if (VignetteIntensity != 0F) {
      size += 2 + 4;
    }
    if (ColorTemperature != 0F) {
      size += 2 + 4;
    }
    if (Saturation != 0F) {
      size += 2 + 4;
    }
    if (TonemapHighlights != 0F) {
      size += 2 + 4;
    }
    if (DofStrength != 0F) {
      size += 2 + 4;
    }
    if (RenderingStyle != global::CyreLor.RenderingStyle.None) {
      size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) RenderingStyle);
    }
    if (PolystyrolTransmission != 0F) {
      size += 2 + 4;
    }
    if (OutlineThickness != 0F) {
      size += 2 + 4;
    }
    if (QualityLevel != global::CyreLor.QualityLevel.Draft) {
      size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) QualityLevel);
    }
    if (PhotometricScale != 0F) {
      size += 2 + 4;
    }
    if (_unknownFields != null) {
      // Unknown fields report their own tags and values, since they are written back exactly as
      // they were read.
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

    /// <summary>
    /// Copies in only the fields of other that are set and leaves the rest of this message as it
    /// was. So a merge can change a value but can never reset it to 0, false, an empty string or
    /// the default enum member. A null argument is ignored. For example, if this message has
    /// FogDensity 0.3 and other has FogDensity 0 and FogHeight 2, the result has FogDensity 0.3 and
    /// FogHeight 2.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(Environment other) {
    if (other == null) {
      return;
    }
    if (other.AutoExposureOn != false) {
      AutoExposureOn = other.AutoExposureOn;
    }
    if (other.ExposureBrightness != 0F) {
      ExposureBrightness = other.ExposureBrightness;
    }
    if (other.LightBrightness != 0F) {
      LightBrightness = other.LightBrightness;
    }
    if (other.SunPower != 0F) {
      SunPower = other.SunPower;
    }
    if (other.sunTransform_ != null) {
      // A missing local transform is first created empty, and other's values are then merged into
      // it. This message therefore owns its own instance and never stores a reference to other's
      // transform.
      if (sunTransform_ == null) {
        SunTransform = new global::CyreLor.ApiTransform();
      }
      SunTransform.MergeFrom(other.SunTransform);
    }
    if (other.ShadowSharpness != 0F) {
      ShadowSharpness = other.ShadowSharpness;
    }
    // The default enum member cannot overwrite a value already set here, in the same way that 0
    // and false cannot for scalars.
    if (other.HorizonSource != global::CyreLor.HorizonSource.None) {
      HorizonSource = other.HorizonSource;
    }
    if (other.HorizonFile.Length != 0) {
      HorizonFile = other.HorizonFile;
    }
    if (other.SkyboxType != global::CyreLor.SkyboxType.Spherical) {
      SkyboxType = other.SkyboxType;
    }
    if (other.HorizonRotation != 0F) {
      HorizonRotation = other.HorizonRotation;
    }
    if (other.HorizonWhiteBackground != false) {
      HorizonWhiteBackground = other.HorizonWhiteBackground;
    }
    if (other.BrightnessNormalization != 0F) {
      BrightnessNormalization = other.BrightnessNormalization;
    }
    if (other.CloudDensity != 0F) {
      CloudDensity = other.CloudDensity;
    }
    if (other.CloudVariety != 0F) {
      CloudVariety = other.CloudVariety;
    }
    if (other.CloudCirrusAmount != 0F) {
      CloudCirrusAmount = other.CloudCirrusAmount;
    }
    if (other.CloudX != 0F) {
      CloudX = other.CloudX;
    }
    if (other.CloudY != 0F) {
      CloudY = other.CloudY;
    }
    if (other.UseEnvironmentFog != false) {
      UseEnvironmentFog = other.UseEnvironmentFog;
    }
    if (other.FogDensity != 0F) {
      FogDensity = other.FogDensity;
    }
    if (other.FogHeight != 0F) {
      FogHeight = other.FogHeight;
    }
    if (other.VignetteIntensity != 0F) {
      VignetteIntensity = other.VignetteIntensity;
    }
    if (other.ColorTemperature != 0F) {
      ColorTemperature = other.ColorTemperature;
    }
    if (other.Saturation != 0F) {
      Saturation = other.Saturation;
    }
    if (other.TonemapHighlights != 0F) {
      TonemapHighlights = other.TonemapHighlights;
    }
    if (other.DofStrength != 0F) {
      DofStrength = other.DofStrength;
    }
    if (other.RenderingStyle != global::CyreLor.RenderingStyle.None) {
      RenderingStyle = other.RenderingStyle;
    }
    if (other.PolystyrolTransmission != 0F) {
      PolystyrolTransmission = other.PolystyrolTransmission;
    }
    if (other.OutlineThickness != 0F) {
      OutlineThickness = other.OutlineThickness;
    }
    if (other.QualityLevel != global::CyreLor.QualityLevel.Draft) {
      QualityLevel = other.QualityLevel;
    }
    if (other.PhotometricScale != 0F) {
      PhotometricScale = other.PhotometricScale;
    }
    // Combines the unknown fields of both messages into the set kept here, so fields that neither
    // side recognises still reach the next write.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Reads from the stream through the library, which calls InternalMergeFrom. Values read
    // overwrite or merge into the current ones, so a fresh instance is needed when no earlier
    // state should remain.
    input.ReadRawMessage(this);
  }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of the input and routes each one to its field
    /// by the full tag value. Because a tag includes the wire type, a known field number sent with
    /// an unexpected wire type falls into default and is kept as an unknown field instead of being
    /// misread. When a field appears more than once, the last scalar value wins, but repeated
    /// SunTransform entries are merged together.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // Wire type 4 marks the end of a group. Reading stops there and leaves the rest of the input
    // to whichever reader opened that group.
    while ((tag = input.ReadTag()) != 0)
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    } else {
    switch(tag) {
        default:
          // An unrecognised tag has its whole value read and stored, so the stream stays aligned
          // on the next tag and writing this message again emits that field unchanged.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          AutoExposureOn = input.ReadBool();
          break;
        }
        case 21: {
          ExposureBrightness = input.ReadFloat();
          break;
        }
        case 29: {
          LightBrightness = input.ReadFloat();
          break;
        }
        case 37: {
          SunPower = input.ReadFloat();
          break;
        }
        case 42: {
          // Uses the same create-then-merge pattern as MergeFrom, so a second occurrence of field
          // 5 in the input merges into the transform read earlier instead of replacing it.
          if (sunTransform_ == null) {
            SunTransform = new global::CyreLor.ApiTransform();
          }
          input.ReadMessage(SunTransform);
          break;
        }
        case 53: {
          ShadowSharpness = input.ReadFloat();
          break;
        }
        case 56: {
          // The int is cast straight to the enum type with no range check, so an unnamed value is
          // kept as a bare number and written back unchanged.
          HorizonSource = (global::CyreLor.HorizonSource) input.ReadEnum();
          break;
        }
        case 66: {
          // The string property's setter runs here too, so its null check also applies to values
          // read from input.
          HorizonFile = input.ReadString();
          break;
        }
        case 72: {
          SkyboxType = (global::CyreLor.SkyboxType) input.ReadEnum();
          break;
        }
        case 85: {
          HorizonRotation = input.ReadFloat();
          break;
        }
        case 88: {
          HorizonWhiteBackground = input.ReadBool();
          break;
        }
        case 101: {
          BrightnessNormalization = input.ReadFloat();
          break;
        }
        case 109: {
          CloudDensity = input.ReadFloat();
          break;
        }
        case 117: {
          CloudVariety = input.ReadFloat();
          break;
        }
        case 125: {
          CloudCirrusAmount = input.ReadFloat();
          break;
        }
        // ReadTag returns the decoded varint, so the two-byte tag written as 133, 1 arrives here
        // as the single value 133. The same holds for every case from 133 to 245.
        case 133: {
          CloudX = input.ReadFloat();
          break;
        }
        case 141: {
          CloudY = input.ReadFloat();
          break;
        }
        case 144: {
          UseEnvironmentFog = input.ReadBool();
          break;
        }
        case 157: {
          FogDensity = input.ReadFloat();
          break;
        }
        case 165: {
          FogHeight = input.ReadFloat();
          break;
        }
        case 173: {
          VignetteIntensity = input.ReadFloat();
          break;
        }
        case 181: {
          ColorTemperature = input.ReadFloat();
          break;
        }
        case 189: {
          Saturation = input.ReadFloat();
          break;
        }
        case 197: {
          TonemapHighlights = input.ReadFloat();
          break;
        }
        case 205: {
          DofStrength = input.ReadFloat();
          break;
        }
        case 208: {
          // Field 26 uses wire type 0, so its tag is 26 × 8 = 208. It is read through ReadEnum and
          // cast just like the single-byte enum tags 56 and 72.
          RenderingStyle = (global::CyreLor.RenderingStyle) input.ReadEnum();
          break;
        }
        case 221: {
          PolystyrolTransmission = input.ReadFloat();
          break;
        }
        case 229: {
          OutlineThickness = input.ReadFloat();
          break;
        }
        case 232: {
          QualityLevel = (global::CyreLor.QualityLevel) input.ReadEnum();
          break;
        }
        // The last known tag. Anything past field 30, or any other tag value, falls to the default
        // branch and is kept as an unknown field.
        case 245: {
          PhotometricScale = input.ReadFloat();
          break;
        }
      }
    }
  }
}

#endregion Messages
}
#endregion Designer generated code
