/*
 * Edits an angle by horizontal cursor travel, starting from a handle placed at a local offset
 * supplied by a callback. Reset snapshots the cursor and the current angle. Each move derives the
 * angle from the total travel since that snapshot rather than adding step by step. The handle is
 * mapped through the object's transformation for hit testing and drawing. While active, a dashed
 * guide runs from the object's origin to the handle, and a scroll icon follows the cursor.
 */
using CadExtensions.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using System;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;

public class RotationAction : ToolAction
{
    private readonly Func<dmat4> _getTransformation;
    private readonly Func<dvec3> _getHandlePosition;
    private readonly Func<double> _getAngle;
    private readonly Action<double> _setAngle;
    private readonly dvec2[] _scrollIconGeometry = ToolUtils.CreateEastWestScrollIcon();
    public const int RotationHandleDefaultOffset = 15;
    public const double RadianPerPixel = 0.0075;
    private double _startAngle;
    private ivec2 _startCursorPosition;
    private ivec2 _lastCursorPosition;

    public RotationAction(Func<dmat4> getTransformation, Func<dvec3> getHandlePosition, Func<double> getAngle, Action<double> setAngle)
    {
        _getTransformation = getTransformation;
        _getHandlePosition = getHandlePosition;
        _getAngle = getAngle;
        _setAngle = setAngle;
    }

    public override bool IsActionApplicable(ViewMouseInteraction viewMouseInteraction)
    {
        return ToolUtils.IsNearPoint(viewMouseInteraction, GetHandleLocation());
    }

    public override void Reset(ViewMouseInteraction viewMouseInteraction)
    {
        // Both cursor fields start at the press point, so the icon shows there before any move.
        _lastCursorPosition = _startCursorPosition = new ivec2(viewMouseInteraction.X, viewMouseInteraction.Y);
        _startAngle = _getAngle();
    }

    public override void OnMouseMove(ViewMouseInteraction viewMouseInteraction)
    {
        _lastCursorPosition = new ivec2(viewMouseInteraction.X, viewMouseInteraction.Y);
        // Only X counts. Moving 100 px left gives +0.75 rad, and moving right gives a negative
        // delta.
        var mouseDelta = (_startCursorPosition.x - viewMouseInteraction.X) * RadianPerPixel;
        var angle = _startAngle + mouseDelta;

        // C# % keeps the sign, so the result stays within (-2π, 2π). For example, 6.75 becomes
        // about 0.467 and -7 becomes about -0.717.
        angle %= 2 * Math.PI;

        _setAngle(angle);
        OnDataChanged();
    }

    public override void OnLeftButtonDown(ViewMouseInteraction viewMouseInteraction)
    {
        OnMouseMove(viewMouseInteraction);
        OnFinished();
    }

    public override void DrawBeforeGeometry(IView view)
    {
        view.SetLineStipple(LineStipplePattern.Dashed);
        view.SetDrawingColor(ToolUtils.HighlightEdgeColor);

        var transformation = _getTransformation();
        // The translation column, which is the object's origin in world space.
        var origin = transformation.Column3.xyz;
        var handleLocation = GetHandleLocation();

        view.DrawPolyline([origin, handleLocation]);
    }

    public override void Draw(IView view)
    {
        // Clears the dashed stipple set in DrawBeforeGeometry.
        view.SetLineStipple(LineStipplePattern.Solid);

        var handleColor = IsActive ? ToolUtils.ActiveHandleColor : ToolUtils.InactiveRotationHandleColor;
        var handleLocation = GetHandleLocation();

        view.DrawPoints(handleLocation, ToolUtils.HandleSize, PointStyle.Plus, handleColor);

        if (IsActive)
        {
            view.SetDrawingColor(ToolUtils.ActiveHandleColor);
            ToolUtils.DrawIcon(view, _scrollIconGeometry, _lastCursorPosition.x, _lastCursorPosition.y);
        }
    }

    private dvec3 GetHandleLocation()
    {
        var transformation = _getTransformation();
        // The handle position is in the object's local space and is mapped through the
        // transformation.
        var dockedPosition = _getHandlePosition.Invoke();

        return (transformation * new dvec4(dockedPosition, 1)).xyz;
    }
}
