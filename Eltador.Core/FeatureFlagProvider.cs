namespace Eltador.FeatureFlags;

/// <summary>The product's named flags, read from the flags the product holds (none: every flag off).</summary>
public class FeatureFlagProvider(IFeatureFlagProviderBase? features = null) : IFeatureFlagProvider
{
    public FeatureFlagState ProductPrompts => Get(nameof(ProductPrompts));

    private FeatureFlagState Get(string name) =>
        new(name, features?.Features.Any(f => f.Name == name && f.IsEnabled) == true);
}
