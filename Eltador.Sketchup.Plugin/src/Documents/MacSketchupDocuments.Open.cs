/*
 * The open half of the multi-document tracker: closed models are collected first, then a model
 * that has no document yet gets one, and a known model that is the host's current one becomes the
 * active document.
 */
using Eltador.Cad.Documents;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Documents;

public partial class MacSketchupDocuments
{
    private void CheckModelAndOpenNew(IModel model)
    {
        var eventQueue = CloseDocuments();
        if (!_openDocuments.TryGetValue(model, out var document))
        {
            CreateNewDocument(model, eventQueue);
            return;
        }

        if (!ReferenceEquals(_activeDocument, document) && Equals(_sketchup.ActiveModel, model))
        {
            _activeDocument = document;
            eventQueue.Add(new ActiveDocumentChangedEventArgs() { ActiveDocument = document });
        }

        FireEvents(eventQueue);
    }
}
