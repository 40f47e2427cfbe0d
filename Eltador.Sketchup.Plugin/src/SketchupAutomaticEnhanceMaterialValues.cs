/*
 * The host's automatic material enhancement preferences: whether roughness and metalness are set
 * automatically, and the values the host then uses.
 */
namespace Eltador.Sketchup.Plugin;

public record SketchupAutomaticEnhanceMaterialValues(bool AutoRoughness, bool AutoMetallic, double? AutoRoughnessValue, double? AutoMetallicValue);
