using Newtonsoft.Json;
using System;

namespace Eltador.FeatureFlags.Serialization;

public class FeatureFlag
{
    /// <summary>
    /// Names this flag; compare with Feature.Id.
    /// </summary>
    public required Guid Id { get; init; }

    public required string Name { get; init; }

    /// <summary>
    /// If set, this is a compile time feature flag.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public required string CompileTimeFlag { get; init; }

    /// <summary>
    /// If set, this specifies the configuration value for the renderer.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string RendererConfigurationVariable { get; init; }
}
