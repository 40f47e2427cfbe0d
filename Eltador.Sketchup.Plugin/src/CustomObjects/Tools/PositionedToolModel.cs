using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

/// <summary>
/// Placement model with a single center point that turns into a translation-only transformation. It
/// is edited through one move-point action.
/// </summary>
public class PositionedToolModel : ToolBaseModel
{
    public dvec3? Center { get; set; }

    public override bool IsValid => Center.HasValue;
    
    public override dmat4 GetCurrentTransformation()
    {
        // Before a center exists, the identity transformation at the origin is returned.
        return dmat4.Translate(Center ?? dvec3.Zero);
    }

    public override void InitializeFromTransformation(IModel model, dmat4 transformation)
    {
        // Only the translation column is kept, so any rotation or scale on the instance is
        // dropped.
        Center = transformation.Column3.xyz;
    }

    public override IEnumerable<ToolAction> GetActions(ISketchup sketchup, ISketchupFactory sketchupFactory)
    {
        yield return new MovePointAction(sketchup, sketchupFactory, () => Center, x => Center = x);
    }
}
