namespace Eltador.FeatureFlags;

/// <summary>One feature flag by name, enabled or not.</summary>
public sealed record FeatureFlagState(string Name, bool IsEnabled);
