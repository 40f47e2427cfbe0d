/*
 * Extends the common document list with host-side needs: rechecking for closed documents, mapping
 * a model to its document, and events raised as a document opens or closes.
 */
using System;
using Eltador.Cad.Documents;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Documents
{
    /// <summary>
    /// Manages the current document list.
    /// </summary>
    public interface ISketchupDocuments : ICadDocuments
    {
        void CheckClosedDocuments();
        SketchupDocument GetDocument(IModel model);
        event EventHandler<DocumentOpenedEventArgs>? DocumentOpening;
        event EventHandler<DocumentClosedEventArgs>? DocumentClosing;
    }
}
