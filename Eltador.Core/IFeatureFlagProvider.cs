namespace Eltador.FeatureFlags;

/// <summary>The feature flags of the product.</summary>
public interface IFeatureFlagProvider
{
    /// <summary>The product prompts over the renderer (toast cards).</summary>
    FeatureFlagState ProductPrompts { get; }
}
