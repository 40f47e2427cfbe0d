using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;

public abstract class TwoPointInputAction : ToolAction
{
    private readonly TwoPointInput _twoPointInput;

    protected abstract void OnPositionSet(dvec3 position, bool finished);

    protected TwoPointInputAction(ISketchup sketchup, ISketchupFactory sketchupFactory)
    {
        // OnPositionSet is bound here as a delegate, so the picker calls back into the subclass
        // with each point and whether input is complete.
        _twoPointInput = new TwoPointInput(sketchup, sketchupFactory, OnPositionSet);
    }

    public override void Reset(ViewMouseInteraction viewMouseInteraction)
    {
        // Drops any half-entered points so a new drag starts from scratch.
        _twoPointInput.Clear();
    }

    public override void OnMouseMove(ViewMouseInteraction viewMouseInteraction)
    {
        _twoPointInput.OnMouseMove(viewMouseInteraction);
    }

    public override void OnKeyDown(ViewKeyInteraction viewKeyInteraction)
    {
        _twoPointInput.OnKeyDown(viewKeyInteraction);
    }

    public override void OnKeyUp(ViewKeyInteraction viewKeyInteraction)
    {
        _twoPointInput.OnKeyUp(viewKeyInteraction);
    }

    public override void OnLeftButtonDown(ViewMouseInteraction viewMouseInteraction)
    {
        _twoPointInput.OnLeftButtonDown(viewMouseInteraction);
    }

    public override void OnLeftButtonUp(ViewMouseInteraction viewMouseInteraction)
    {
        _twoPointInput.OnLeftButtonUp(viewMouseInteraction);
    }

    public override void DrawBeforeGeometry(IView view)
    {
        // The preview and its extents come from the picker only while active, so an idle instance
        // neither draws nor enlarges the view bounds.
        if (IsActive)
        {
            _twoPointInput.Draw(view);
        }
    }

    public override BoundingBox GetExtents()
    {
        return IsActive ? _twoPointInput.GetExtents() : BoundingBox.Empty;
    }
}
