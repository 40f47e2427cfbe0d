namespace Eltador.FeatureFlags;

/// <summary>
/// The feature flags for what the container does not build (XAML, static helpers): the views'
/// module hands it the container's provider once the container is built; every flag reads off
/// until then.
/// </summary>
public static class IsFeatureFlagEnabled
{
    private static IFeatureFlagProvider? _provider;

    public static void Initialize(IFeatureFlagProvider provider) => _provider = provider;

    /// <summary>The product prompts over the renderer (toast cards).</summary>
    public static bool ProductPrompts => _provider?.ProductPrompts.IsEnabled == true;
}
