namespace Eltador.FeatureFlags;

public class FeatureFlagProvider : IFeatureFlagProvider
{
}
