/*
 * Lets the user drag one of two handles at either end of an object along a fixed local axis to
 * resize it. The object is treated as centred on its local origin and spanning ±size/2 along
 * _direction. Every call reads the object's state fresh through the getter callbacks. Reset picks
 * the grabbed end, OnMouseMove projects the cursor onto the axis and passes a new transformation
 * and size to the setter, and a left click applies the last move and raises Finished.
 */
using CadExtensions.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using System;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;

public class ResizeAction : ToolAction
{
    private readonly Func<dmat4> _getTransformation;
    private readonly Func<double> _getSize;
    private readonly dvec3 _direction;
    private readonly double _minSize;
    private readonly double _maxSize;
    private readonly Action<dmat4, double> _setTransformationAndSize;
    /// <summary>
    /// +1 or -1 for the dragged end, set in Reset. OnMouseMove expects it to be nonzero.
    /// </summary>
    private int _directionSign;

    public ResizeAction(Func<dmat4> getTransformation, Func<double> getSize, dvec3 direction, double minSize, double maxSize, Action<dmat4, double> setTransformationAndSize)
    {
        _getTransformation = getTransformation;
        _getSize = getSize;
        _direction = direction;
        _minSize = minSize;
        _maxSize = maxSize;
        _setTransformationAndSize = setTransformationAndSize;
    }

    private dvec3 GetHandleLocation(int directionSign, double? size = null)
    {
        // Maps the local point sign·size/2·_direction through the current transformation, so the
        // sign picks the end. A given size replaces the current one.
        return (_getTransformation() * new dvec4(directionSign * (size ?? _getSize()) / 2 * _direction, 1)).xyz;
    }

    public override bool IsActionApplicable(ViewMouseInteraction viewMouseInteraction)
    {
        return IsNearResizeHandle(viewMouseInteraction, out _);
    }

    public override void Reset(ViewMouseInteraction viewMouseInteraction)
    {
        // The +1 end is tested first, so it wins when both ends are near the cursor.
        IsNearResizeHandle(viewMouseInteraction, out _directionSign);
    }

    private bool IsNearResizeHandle(ViewMouseInteraction viewMouseInteraction, out int sign)
    {
        if (ToolUtils.IsNearPoint(viewMouseInteraction, GetHandleLocation(1)))
        {
            sign = 1;
            return true;
        }
        if (ToolUtils.IsNearPoint(viewMouseInteraction, GetHandleLocation(-1)))
        {
            sign = -1;
            return true;
        }
        sign = 0;
        return false;
    }

    public override void OnMouseMove(ViewMouseInteraction viewMouseInteraction)
    {
        var size = _getSize();
        var transformation = _getTransformation();
        var translationVector = CalculateVectorToMouseInputPoint(viewMouseInteraction);
        // Signed length from the fixed end to the cursor along the world-space axis. It is
        // positive on the dragged handle's side.
        var distance = _directionSign * dvec3.Dot(translationVector, (transformation * new dvec4(_direction, 0)).xyz);

        var newSize = Math.Max(_minSize, Math.Min(_maxSize, distance));

        // The shift is in local space. Example: size 2, +1 end dragged to distance 3, max 2.5:
        // newSize is 2.5 and the shift is 0.5+0.25=0.75, so the span becomes -0.5..2. The dragged
        // end stays at the cursor (-1+3) and the clamp moves the whole object. Unclamped, the
        // shift is (newSize-size)/2 and the far end stays fixed.
        var newTransformation = transformation * dmat4.Translate(_directionSign * (distance - newSize + (newSize - size) / 2) * _direction);
        _setTransformationAndSize(newTransformation, newSize);
        OnDataChanged();
    }

    private dvec3 CalculateVectorToMouseInputPoint(ViewMouseInteraction viewMouseInteraction)
    {
        var pickRay = viewMouseInteraction.View.PickRay(viewMouseInteraction.X, viewMouseInteraction.Y);

        var basePoint = GetHandleLocation(-_directionSign);
        // Size 1.0 only supplies a second point on the axis line.
        var edgePoint = GetHandleLocation(_directionSign, 1.0);

        var mousePoint = ToolUtils.GetPerpendicularBasePoint(pickRay, basePoint, edgePoint);

        return mousePoint - basePoint;
    }

    public override void OnLeftButtonDown(ViewMouseInteraction viewMouseInteraction)
    {
        OnMouseMove(viewMouseInteraction);
        OnFinished();
    }

    public override void Draw(IView view)
    {
        DrawHandle(view, 1);
        DrawHandle(view, -1);
    }

    private void DrawHandle(IView view, int sign)
    {
        var color = IsActive && _directionSign == sign ? ToolUtils.ActiveHandleColor : ToolUtils.InactiveHandleColor;

        view.DrawPoints(GetHandleLocation(sign), ToolUtils.HandleSize, PointStyle.Plus, color);
    }
}
