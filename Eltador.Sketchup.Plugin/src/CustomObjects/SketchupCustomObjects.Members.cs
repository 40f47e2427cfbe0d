/*
 * The context menu's "save as external document" command: it requests the save for the definition
 * of the single selected component instance, the only selection the menu offers the command for.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects;

public partial class SketchupCustomObjects
{
    public Task RequestOpenSaveCommonObjectsAsExternalDocumentDialog()
    {
        return RequestSaveNativeObjectAsExternalDocumentAsync(((IComponentInstance)sketchup.ActiveModel.Selection.First).Definition);
    }
}
