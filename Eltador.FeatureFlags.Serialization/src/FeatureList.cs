/*
 * Versioned root holding feature definitions; both properties have non-null defaults.
 */
using System;
using System.Collections.Generic;

namespace Eltador.FeatureFlags.Serialization;

public class FeatureList
{
    public int Version { get; init; } = 1;

    public IReadOnlyCollection<Feature> Features { get; init; } = Array.Empty<Feature>();
}
