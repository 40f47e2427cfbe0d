/*
 * Declares the link between the custom-object edit tool and the model: previewing and saving data
 * with a transformation, updating after the tool is deactivated, restoring the selected instance,
 * and entering the tool.
 */
using Eltador.Sketchup.Plugin.CustomObjects.Tools;
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects
{
    public interface ISketchupCustomObjectToolConnector
    {
        void SetPreviewData(CustomObject data, dmat4 transformation);
        void SaveData(CustomObject data, dmat4 transformation);
        void UpdateAfterToolDeactivation(EditCustomObjectTool tool);
        void RestoreSelectedInstance();
        void EnterTool(IComponentInstance instance);
    }
}
