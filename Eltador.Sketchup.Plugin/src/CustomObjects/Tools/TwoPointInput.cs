/*
 * Picks a start point and an end point with two input points and reports every change through one
 * callback, passing finished only on the click that fixes the end. The first click moves from
 * Point1 to Point2. Mouse moves then pick the end, which arrow keys can lock to one model axis
 * through the start. Mode is not reset after finishing, so Clear must be called before reuse.
 */
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public class TwoPointInput
    {
        public delegate void PositionSetDelegate(dvec3 position, bool finished);

        private readonly IInputPoint _inputPoint;
        private readonly IInputPoint _inputPoint2;
        private readonly ISketchup _sketchup;
        private readonly PositionSetDelegate _positionSetCallback;

        private Mode _mode;
        private Inference _inference;
        /// <summary>
        /// True when Clear was given an inference point; the first point is then picked with
        /// inference from _inputPoint2 placed there.
        /// </summary>
        private bool _loop;

        public TwoPointInput(ISketchup sketchup, ISketchupFactory sketchupFactory, PositionSetDelegate positionSetCallback)
        {
            _sketchup = sketchup;
            _positionSetCallback = positionSetCallback;
            _inputPoint = sketchupFactory.CreateInputPoint();
            _inputPoint2 = sketchupFactory.CreateInputPoint();
        }

        /// <summary>
        /// Empty until the first point is fixed; afterwards it spans the start, the raw end and the
        /// axis-locked end.
        /// </summary>
        public BoundingBox GetExtents()
        {
            BoundingBox bb = BoundingBox.Empty;

            if (_mode == Mode.Point2)
            {
                bb += GetPickedPoint();
                bb += _inputPoint.Position;
                bb += _inputPoint2.Position;
            }

            return bb;
        }

        public void Draw(IView view)
        {
            if (_inputPoint.NeedsDisplay)
            {
                _inputPoint.Draw(view);
            }

            // Draws the start-to-end line, three pixels wide while an axis lock applies. A dotted
            // black line from the locked point to the raw pick shows how far the lock moved it.
            // The distance in the measurement box is taken to the locked point.
            if (_mode == Mode.Point2)
            {
                dvec3 pickedPoint = GetPickedPoint();
                view.SetColorFromLine(_inputPoint.Position, pickedPoint);
                view.SetLineStipple(LineStipplePattern.Long);
                int lineWidth = _inference != Inference.None ? 3 : 1;
                view.SetLineWidth(lineWidth);
                view.DrawLine(_inputPoint.Position, pickedPoint);

                if (_inputPoint2.NeedsDisplay)
                {
                    _inputPoint2.Draw(view);
                }

                if (_inputPoint2.Position != pickedPoint)
                {
                    view.SetDrawingColor(new gvec4<byte>(0, 0, 0, 0xff));
                    view.SetLineStipple(LineStipplePattern.Dotted);
                    view.DrawLine(pickedPoint, _inputPoint2.Position);
                }

                _sketchup.SetVcbText(Localization.SketchUp.Objects_Place_Distance_Name,
                    _sketchup.FormatLength((_inputPoint.Position - pickedPoint).Length));
            }
        }

        /// <summary>
        /// Without an inference point _inputPoint2 keeps its old state, but it is cleared anyway on
        /// the first click.
        /// </summary>
        public void Clear(dvec3? inferencePoint = null)
        {
            _inputPoint.Clear();

            if (inferencePoint != null)
            {
                _loop = true;
                _inputPoint2.Initialize((dvec3)inferencePoint);
            }
            else
            {
                _loop = false;
            }

            _mode = Mode.Point1;
            _inference = Inference.None;
        }

        /// <summary>
        /// Right, Left and Up lock to red, green and blue, and pressing the same key again unlocks.
        /// The callback and redraw run at once, so the shape follows the lock without a mouse move.
        /// Other keys, and any key in Point1, do nothing.
        /// </summary>
        public void OnKeyDown(ViewKeyInteraction viewKeyInteraction)
        {
            if (_mode == Mode.Point2)
            {
                switch (viewKeyInteraction.Key)
                {
                    case Keys.Left:
                        _inference = _inference != Inference.Green ? Inference.Green : Inference.None;
                        break;

                    case Keys.Right:
                        _inference = _inference != Inference.Red ? Inference.Red : Inference.None;
                        break;

                    case Keys.Up:
                        _inference = _inference != Inference.Blue ? Inference.Blue : Inference.None;
                        break;

                    default:
                        return;
                }

                _positionSetCallback(GetPickedPoint(), false);
                viewKeyInteraction.View.Invalidate();
            }
        }

        public void OnKeyUp(ViewKeyInteraction viewKeyInteraction)
        {
        }

        public void OnMouseMove(ViewMouseInteraction viewMouseInteraction)
        {
            if (_mode == Mode.Point1)
            {
                _inputPoint.Pick(viewMouseInteraction.View, viewMouseInteraction.X, viewMouseInteraction.Y,
                    _loop ? _inputPoint2 : null);
                _positionSetCallback(_inputPoint.Position, false);
                viewMouseInteraction.View.SetToolTip(_inputPoint.ToolTip);
            }
            else if (_mode == Mode.Point2)
            {
                dvec3 pickedPoint = PickPoint2(viewMouseInteraction);
                _positionSetCallback(pickedPoint, false);
                viewMouseInteraction.View.SetToolTip(_inputPoint2.ToolTip);
            }

            viewMouseInteraction.View.Invalidate();
        }

        /// <summary>
        /// The first click fixes the start and immediately reruns OnMouseMove, so the end point is
        /// picked at the same spot. The second click clears the measurement box and reports
        /// finished.
        /// </summary>
        public void OnLeftButtonDown(ViewMouseInteraction viewMouseInteraction)
        {
            if (_mode == Mode.Point1)
            {
                _mode = Mode.Point2;
                _inputPoint2.Clear();
                OnMouseMove(viewMouseInteraction);
            }
            else if (_mode == Mode.Point2)
            {
                dvec3 point = PickPoint2(viewMouseInteraction);
                _sketchup.SetVcbText("", "");
                _positionSetCallback(point, true);
            }
        }

        public void OnLeftButtonUp(ViewMouseInteraction viewMouseInteraction)
        {
        }

        /// <summary>
        /// While an axis is locked, the end is picked without inference from the start, since the
        /// lock already constrains it.
        /// </summary>
        private dvec3 PickPoint2(ViewMouseInteraction viewMouseInteraction)
        {
            IInputPoint inferencePoint = _inference == Inference.None ? _inputPoint : null;
            _inputPoint2.Pick(viewMouseInteraction.View, viewMouseInteraction.X, viewMouseInteraction.Y,
                inferencePoint);
            return GetPickedPoint();
        }

        /// <summary>
        /// Takes only the locked axis from the end pick and the rest from the start: start (1,2,3)
        /// and end (5,6,7) with Red give (5,2,3).
        /// </summary>
        private dvec3 GetPickedPoint()
        {
            dvec3 point1 = _inputPoint.Position;
            dvec3 point2 = _inputPoint2.Position;

            return _inference switch
            {
                Inference.Red => new dvec3(point2.x, point1.y, point1.z),
                Inference.Green => new dvec3(point1.x, point2.y, point1.z),
                Inference.Blue => new dvec3(point1.x, point1.y, point2.z),
                _ => point2
            };
        }

        private enum Mode { Point1, Point2 }

        private enum Inference { None, Red, Green, Blue }
    }
}
