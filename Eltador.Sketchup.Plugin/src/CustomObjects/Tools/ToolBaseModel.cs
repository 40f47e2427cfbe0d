/*
 * Abstract description of an editable object: a validity flag, a transformation it can be rebuilt
 * from and reported as, and the handle actions it offers.
 */
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public abstract class ToolBaseModel
    {
        public abstract bool IsValid { get; }

        public abstract dmat4 GetCurrentTransformation();

        public abstract void InitializeFromTransformation(IModel model, dmat4 transformation);

        public abstract IEnumerable<ToolAction> GetActions(ISketchup sketchup, ISketchupFactory sketchupFactory);
    }
}
