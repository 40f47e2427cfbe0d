/*
 * Routes the host's tool callbacks to a set of handle actions, at most one of which is active at a
 * time. A left click with no active action activates the first action, in list order, whose handle
 * is hit. Later mouse and key events go only to that action until it raises Finished. An action's
 * DataChanged redraws the view and calls SendModelChanges. Subclasses add their own geometry,
 * extents and click handling through the virtual Core hooks.
 */
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.Plugin.Extensions;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public abstract class ToolBase : ITool
    {
        /// <summary>
        /// Order matters: it is the hit-test order in OnLeftButtonDown and the drawing order in
        /// Draw, so with overlapping handles the earlier action wins.
        /// </summary>
        private readonly List<ToolAction> _actions = new();
        private readonly ICadDispatcher _dispatcher;
        private ToolAction? _activeAction;

        protected abstract void CancelDuringActiveAction();

        protected ToolBase(ISketchup sketchup, ICadDispatcher dispatcher, ILogger logger)
        {
            Sketchup = sketchup;
            _dispatcher = dispatcher;
            Logger = logger;
        }

        protected ILogger Logger { get; }

        protected ISketchup Sketchup { get; }

        /// <summary>
        /// Clears the active action first so no event subscription survives the replaced list;
        /// calling it again replaces, rather than extends, the actions.
        /// </summary>
        protected void InitializeAvailableActions(params ToolAction[] actions)
        {
            SetActiveAction(null);
            _actions.Clear();
            _actions.AddRange(actions);
        }

        /// <summary>
        /// Unhooks the previous action's events before hooking the new one, so only the active
        /// action can finish or report changes; passing null just deactivates.
        /// </summary>
        protected void SetActiveAction(ToolAction? action)
        {
            if (_activeAction != null)
            {
                Logger.LogDebug($"Deactivate {_activeAction}");
                _activeAction.IsActive = false;
                _activeAction.Finished -= OnActiveActionFinished;
                _activeAction.DataChanged -= OnDataChanged;
            }

            _activeAction = action;

            if (_activeAction != null)
            {
                Logger.LogDebug($"Activate {_activeAction}");
                _activeAction.IsActive = true;
                _activeAction.Finished += OnActiveActionFinished;
                _activeAction.DataChanged += OnDataChanged;
            }
        }

        private void OnActiveActionFinished(object sender, EventArgs args)
        {
            Logger.LogDebug($"{_activeAction} has finished");

            // Only a finish from the action that is still active clears the slot, so a late event
            // from a replaced action leaves the current one alone.
            if (sender == _activeAction)
            {
                SetActiveAction(null);
            }
        }

        private void OnDataChanged(object sender, EventArgs args)
        {
            ModelHasChanged();
        }

        /// <summary>
        /// Used both for action data changes and directly by subclasses; the view is invalidated
        /// before the changes are sent.
        /// </summary>
        protected void ModelHasChanged()
        {
            Sketchup.ActiveModel.ActiveView.Invalidate();
            SendModelChanges();
        }

        public void Activate()
        {
            Logger.LogDebug($"Activate {this}");
            ActivateCore();
            Sketchup.ActiveModel.ActiveView.Invalidate();
        }

        public void Deactivate(IView view)
        {
            Logger.LogDebug($"Deactivate {this}");
            view.Invalidate();
            DeactivateCore(view);
        }

        public void Suspend(IView view)
        {
            Logger.LogDebug($"Suspend {this}");
        }

        public void Resume(IView view)
        {
            Logger.LogDebug($"Resume {this}");
            view.Invalidate();
        }

        public Tuple<dvec3, dvec3> GetExtents()
        {
            return (_activeAction?.GetExtents() + GetExtentsCore())?.ToTuple();
        }

        /// <summary>
        /// Draws in three passes: every action's background, then the tool's own geometry, then
        /// every action's handles, so handles appear over the geometry. Inactive actions are drawn
        /// too.
        /// </summary>
        public void Draw(IView view)
        {
            foreach (var action in _actions)
            {
                action.DrawBeforeGeometry(view);
            }

            DrawCore(view);

            foreach (var action in _actions)
            {
                action.Draw(view);
            }
        }

        /// <summary>
        /// Key events are dropped when no action is active; the same holds for button-up and mouse
        /// moves below.
        /// </summary>
        public void OnKeyDown(Keys key, int repeat, int flags, IView view)
        {
            ViewKeyInteraction viewKeyInteraction = new ViewKeyInteraction
            {
                View = view,
                Key = key,
                Repeat = repeat,
                Flags = flags
            };
            _activeAction?.OnKeyDown(viewKeyInteraction);
        }

        public void OnKeyUp(Keys key, int repeat, int flags, IView view)
        {
            ViewKeyInteraction viewKeyInteraction = new ViewKeyInteraction
            {
                View = view,
                Key = key,
                Repeat = repeat,
                Flags = flags
            };
            _activeAction?.OnKeyUp(viewKeyInteraction);
        }

        public void OnLeftButtonDown(int flags, int x, int y, IView view)
        {
            Logger.LogDebug($"LButton DOWN at x={x,4}, y={y,4}");
            ViewMouseInteraction viewMouseInteraction = new ViewMouseInteraction
            {
                View = view,
                X = x,
                Y = y,
                Flags = flags
            };

            if (_activeAction != null)
            {
                _activeAction.OnLeftButtonDown(viewMouseInteraction);
                return;
            }

            // Reset starts the action from the click, and the immediate OnMouseMove makes it track
            // the pointer at once instead of waiting for the next move.
            foreach (var action in _actions)
            {
                if (action.IsActionApplicable(viewMouseInteraction))
                {
                    SetActiveAction(action);
                    action.Reset(viewMouseInteraction);
                    action.OnMouseMove(viewMouseInteraction);
                    return;
                }
            }

            // Reached only when no action is active and no handle was hit.
            OnLeftButtonDownFallback(flags, x, y, view);
        }

        public void OnLeftButtonUp(int flags, int x, int y, IView view)
        {
            Logger.LogDebug($"LButton UP   at x={x,4}, y={y,4}");
            ViewMouseInteraction viewMouseInteraction = new ViewMouseInteraction
            {
                View = view,
                X = x,
                Y = y,
                Flags = flags
            };
            _activeAction?.OnLeftButtonUp(viewMouseInteraction);
        }

        public void OnCancel(CancelReason reason, IView view)
        {
            if (_activeAction != null)
            {
                CancelDuringActiveAction();
            }
        }

        public void OnMouseMove(int flags, int x, int y, IView view)
        {
            ViewMouseInteraction viewMouseInteraction = new ViewMouseInteraction
            {
                View = view,
                X = x,
                Y = y,
                Flags = flags
            };
            _activeAction?.OnMouseMove(viewMouseInteraction);
        }

        protected virtual void ActivateCore()
        {
        }

        protected virtual void DeactivateCore(IView view)
        {
        }

        protected virtual BoundingBox GetExtentsCore()
        {
            return BoundingBox.Empty;
        }

        protected virtual void DrawCore(IView view)
        {
        }

        protected virtual void RestoreSnapshot()
        {
        }

        protected virtual void SendModelChanges()
        {
        }

        protected virtual void OnLeftButtonDownFallback(int flags, int x, int y, IView view)
        {
        }
    }
}
