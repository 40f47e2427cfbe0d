namespace Eltador.FeatureFlags;

/// <summary>The feature flags of the product.</summary>
public interface IFeatureFlagProvider
{
}
