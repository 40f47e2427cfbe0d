/*
 * Keeps one file observer per open SketchUp document. On opening, the factory builds and
 * initializes an observer, which is recorded against the document. On closing, that observer's
 * watchers are torn down and its entry is removed, provided an entry exists.
 */
using System.Collections.Generic;

using Eltador.Cad.Documents;
using Eltador.Sketchup.Plugin.Documents;

namespace Eltador.Sketchup.Plugin.RenderingSync.Observers;

public class ExternalDocumentFileObservers
{
    private readonly DependencyInjection.IExternalDocumentFileObserverFactory _externalDocumentFileObserverFactory;

    private readonly Dictionary<SketchupDocument, IExternalDocumentFileObserver>
        _modelToExternalDocumentFileObserver = new();

    public ExternalDocumentFileObservers(DependencyInjection.IExternalDocumentFileObserverFactory
                                             externalDocumentFileObserverFactory)
    {
        _externalDocumentFileObserverFactory = externalDocumentFileObserverFactory;
    }

    private void OnDocumentOpening(object sender, DocumentOpenedEventArgs e)
    {
        SketchupDocument sketchupDocument = (SketchupDocument)e.Document;
        IExternalDocumentFileObserver externalDocumentFileObserver =
            _externalDocumentFileObserverFactory.CreateExternalDocumentFileObserver(sketchupDocument);
        // Dictionary.Add throws if the same document is already recorded, so each document must
        // open once before it closes.
        _modelToExternalDocumentFileObserver.Add(sketchupDocument, externalDocumentFileObserver);
    }

    private void OnDocumentClosing(object sender, DocumentClosedEventArgs e)
    {
        SketchupDocument sketchupDocument = (SketchupDocument)e.Document;
        if (!_modelToExternalDocumentFileObserver.TryGetValue(sketchupDocument,
                                                              out var externalDocumentFileObserver))
        {
            return;
        }

        // Watchers are disposed before the entry is dropped, so no observer leaves the map still
        // holding live watchers.
        externalDocumentFileObserver.Uninitialize();
        _modelToExternalDocumentFileObserver.Remove(sketchupDocument);
    }
}
