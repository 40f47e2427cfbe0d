/*
 * Describes a feature: its identity, text, the Guids of its dependencies, the components it
 * touches, its issue keys, when it is configured and its platforms. Components and Platforms are
 * bit flags, so one value can hold several members.
 */
using System;
using System.Collections.Generic;

namespace Eltador.FeatureFlags.Serialization;

/// <summary>
/// Represents a feature in the feature list.
/// </summary>
public class Feature
{
    public required Guid Id { get; init; }

    public required string Name { get; init; }

    public required string Description { get; init; }

    /// <summary>
    /// The only optional collection here; it defaults to an empty array, so it is never null when
    /// left unset.
    /// </summary>
    public IReadOnlyCollection<Guid> Dependencies { get; init; } = Array.Empty<Guid>();

    public required Components AffectedComponents { get; init; }

    public required IReadOnlyCollection<string> JiraIssues { get; init; }

    public required ConfigurationTime ConfigurationTime { get; init; }

    public required Platforms Platforms { get; init; }
}

/// <summary>
/// Members combine by bitwise OR, e.g. UI | Renderer = 2 | 4 = 6.
/// </summary>
[Flags]
public enum Components
{
    None = 0,
    Installer = 1 << 0,
    UI = 1 << 1,
    Renderer = 1 << 2,
    Archicad = 1 << 3,
    Revit = 1 << 4,
    Rhino = 1 << 5,
    Sketchup = 1 << 6,
    Vectorworks = 1 << 7,
}

public enum ConfigurationTime
{
    CompileTime,
    StartupTime,
    Runtime
}

/// <summary>
/// There is no zero member; Macos | Windows = 3.
/// </summary>
[Flags]
public enum Platforms
{
    Macos = 1 << 0,
    Windows = 1 << 1,
}
