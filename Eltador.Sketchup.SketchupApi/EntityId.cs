/*
 * The host's id of an entity (entityID), unique within one open model.
 */
namespace Eltador.Sketchup.SketchupApi;

public readonly record struct EntityId(int Value)
{
    public override string ToString() => Value.ToString();
}
