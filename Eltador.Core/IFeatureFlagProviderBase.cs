namespace Eltador.FeatureFlags;

/// <summary>The product's feature flags by name, each enabled or not.</summary>
public interface IFeatureFlagProviderBase
{
    IReadOnlyList<(string Name, bool IsEnabled)> Features { get; }
}
