/*
 * Versioned list of feature flags, starting empty rather than null.
 */
using System.Collections.Generic;

namespace Eltador.FeatureFlags.Serialization;

public class UserConfiguration
{
    public int Version { get; init; } = 1;

    public List<FeatureFlag> FeatureFlags { get; init; } = new List<FeatureFlag>();
}
