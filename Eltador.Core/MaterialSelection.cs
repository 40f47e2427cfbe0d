namespace Eltador.BasicTypes;

/// <summary>Which Revit material a rendered surface takes: its appearance asset or its graphics colour.</summary>
public enum MaterialSelection
{
    Appearance,
    Graphics,
}
