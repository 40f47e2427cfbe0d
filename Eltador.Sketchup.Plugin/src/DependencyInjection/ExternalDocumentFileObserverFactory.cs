/*
 * Builds the per-document observer: it resolves an ExternalDocumentFileObserver from the service
 * provider and initializes it against the document's model before returning it. Callers therefore
 * receive an observer that is already registered with the model and watching its linked files.
 */
using System;

using Eltador.Bootstrapping;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.RenderingSync.Observers;

namespace Eltador.Sketchup.Plugin.DependencyInjection
{
    public interface IExternalDocumentFileObserverFactory
    {
        IExternalDocumentFileObserver CreateExternalDocumentFileObserver(SketchupDocument document);
    }

    public class ExternalDocumentFileObserverFactory : IExternalDocumentFileObserverFactory
    {
        private readonly IServiceProvider _container;

        public ExternalDocumentFileObserverFactory(IServiceProvider container)
        {
            _container = container;
        }

        public IExternalDocumentFileObserver CreateExternalDocumentFileObserver(SketchupDocument document)
        {
            ExternalDocumentFileObserver externalDocumentFileObserver =
                _container.Resolve<ExternalDocumentFileObserver>();
            // Initialize runs here rather than in the caller, so an observer never leaves the
            // factory unattached to its model.
            externalDocumentFileObserver.Initialize(document.Model);
            return externalDocumentFileObserver;
        }
    }
}
