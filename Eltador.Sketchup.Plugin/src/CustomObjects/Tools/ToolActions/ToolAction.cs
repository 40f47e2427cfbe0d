/*
 * Base for one interactive handle inside a tool. Subclasses say whether a cursor position grabs
 * them, react to forwarded key and mouse events, and draw themselves. They raise DataChanged while
 * editing and Finished when the edit commits. Every hook except applicability and Draw does
 * nothing by default.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using System;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;

public abstract class ToolAction
{
    /// <summary>
    /// Set from outside. Subclasses read it to choose highlight colors and what to draw.
    /// </summary>
    public bool IsActive { get; set; }
    public event EventHandler? DataChanged;
    public event EventHandler? Finished;

    public abstract bool IsActionApplicable(ViewMouseInteraction viewMouseInteraction);

    public virtual void Reset(ViewMouseInteraction viewMouseInteraction)
    {
    }

    public virtual void OnKeyDown(ViewKeyInteraction viewKeyInteraction)
    {
    }

    public virtual void OnKeyUp(ViewKeyInteraction viewKeyInteraction)
    {
    }

    public virtual void OnLeftButtonDown(ViewMouseInteraction viewMouseInteraction)
    {
    }

    public virtual void OnLeftButtonUp(ViewMouseInteraction viewMouseInteraction)
    {
    }

    public virtual void OnMouseMove(ViewMouseInteraction viewMouseInteraction)
    {
    }

    public abstract void Draw(IView view);

    public virtual void DrawBeforeGeometry(IView view)
    {
    }

    public virtual BoundingBox GetExtents()
    {
        return BoundingBox.Empty;
    }

    protected virtual void OnDataChanged()
    {
        DataChanged?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnFinished()
    {
        Finished?.Invoke(this, EventArgs.Empty);
    }
}
