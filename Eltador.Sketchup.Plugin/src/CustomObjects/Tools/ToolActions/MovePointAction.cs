/*
 * Moves a single point handle with two-point input, writing each picked position through the
 * setter and finishing on the confirming click. When the getter returns null, the handle is
 * neither drawn nor hit.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions
{
    public class MovePointAction : TwoPointInputAction
    {
        private readonly Func<dvec3?> _getPoint;
        private readonly Action<dvec3> _setPoint;

        public MovePointAction(ISketchup sketchup, ISketchupFactory sketchupFactory, Func<dvec3?> getPoint,
            Action<dvec3> setPoint)
            : base(sketchup, sketchupFactory)
        {
            _getPoint = getPoint;
            _setPoint = setPoint;
        }

        /// <summary>
        /// Every update, not just the final one, writes the point and raises DataChanged, so the
        /// model follows the pointer live.
        /// </summary>
        protected override void OnPositionSet(dvec3 position, bool finished)
        {
            _setPoint(position);
            OnDataChanged();

            if (finished)
            {
                OnFinished();
            }
        }

        public override bool IsActionApplicable(ViewMouseInteraction viewMouseInteraction)
        {
            dvec3? handlePosition = _getPoint();
            return handlePosition != null && ToolUtils.IsNearPoint(viewMouseInteraction, (dvec3)handlePosition);
        }

        public override void Draw(IView view)
        {
            dvec3? point = _getPoint();
            if (point != null)
            {
                gvec4<byte> color = IsActive ? ToolUtils.ActiveHandleColor : ToolUtils.InactiveHandleColor;
                view.DrawPoints((dvec3)point, ToolUtils.HandleSize, PointStyle.Plus, color);
            }
        }
    }
}
