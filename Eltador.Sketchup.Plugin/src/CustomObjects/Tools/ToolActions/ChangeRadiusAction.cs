/*
 * Drags a radius handle that sits on a line perpendicular to an axis through a centre, all read
 * through delegates on every call. After activation each mouse move sets the radius from the
 * pointer, and the next left click applies it once more and finishes.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions
{
    public class ChangeRadiusAction : ToolAction
    {
        private readonly Func<dvec3> _getAxis;
        private readonly Func<dvec3> _getCenter;
        private readonly Func<double> _getRadius;
        private readonly Action<double> _setRadius;

        public ChangeRadiusAction(Func<double> getRadius, Action<double> setRadius, Func<dvec3> getCenter,
            Func<dvec3> getAxis)
        {
            _getRadius = getRadius;
            _setRadius = setRadius;
            _getCenter = getCenter;
            _getAxis = getAxis;
        }

        private double Radius
        {
            get => _getRadius();
            set => _setRadius(value);
        }

        public override bool IsActionApplicable(ViewMouseInteraction viewMouseInteraction)
        {
            return ToolUtils.IsNearPoint(viewMouseInteraction, GetHandleLocation());
        }

        public override void Draw(IView view)
        {
            gvec4<byte> color = IsActive ? ToolUtils.ActiveHandleColor : ToolUtils.InactiveHandleColor;

            view.DrawPoints(GetHandleLocation(), ToolUtils.HandleSize, PointStyle.Plus, color);
        }

        /// <summary>
        /// The handle direction is the axis crossed with a vector not parallel to it, then
        /// normalised, so it is perpendicular to the axis; an explicit radius overrides the current
        /// one.
        /// </summary>
        private dvec3 GetHandleLocation(double? radius = null)
        {
            dvec3 axis = _getAxis();
            dvec3 nonParallelVector = Calculator.GetNonParallelVector(axis);
            dvec3 xdir = dvec3.Cross(axis, nonParallelVector).Normalized;

            dvec3 center = _getCenter();
            return center + (xdir * (radius ?? Radius));
        }

        /// <summary>
        /// Passing radius 1 puts the second line point one unit from the centre along the handle
        /// direction. The radius is the distance from the centre to the nearest line point, so it
        /// is never negative: with the centre at the origin and that point at (-3,0,0) it becomes
        /// 3.
        /// </summary>
        public override void OnMouseMove(ViewMouseInteraction viewMouseInteraction)
        {
            Tuple<dvec3, dvec3> ray = viewMouseInteraction.View.PickRay(viewMouseInteraction.X, viewMouseInteraction.Y);
            dvec3 center = _getCenter();
            dvec3 axisPoint = ToolUtils.GetPerpendicularBasePoint(ray, center, GetHandleLocation(1));
            Radius = (axisPoint - center).Length;
            OnDataChanged();
        }

        public override void OnLeftButtonDown(ViewMouseInteraction viewMouseInteraction)
        {
            OnMouseMove(viewMouseInteraction);
            OnFinished();
        }
    }
}
