/*
 * Immutable snapshots of one key or mouse event in a view, handed to tool actions. Every property
 * must be set at creation.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public struct ViewKeyInteraction
{
    public required IView View { get; init; }
    public required Keys Key { get; init; }
    public required int Repeat { get; init; }
    public required int Flags { get; init; }
}

public struct ViewMouseInteraction
{
    public required IView View { get; init; }
    public required int X { get; init; }
    public required int Y { get; init; }
    public required int Flags { get; init; }
}
