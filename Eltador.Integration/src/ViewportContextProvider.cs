/*
 * Keeps a viewport context built from whichever document the renderer currently shows. The
 * constructor subscribes to the renderer observer's property changes and builds the context once
 * straight away. Each later change of the observer's Source rebuilds it. Setting Context or
 * AspectRatio raises PropertyChanged on every set, even when the value is unchanged.
 */
using System.ComponentModel;
using Eltador.Cad.RenderingSync;
using Eltador.Renderer;

namespace Eltador.Integration
{
    /// <summary>
    /// The viewport context of the document the renderer shows, following the renderer's document.
    /// </summary>
    public class ViewportContextProvider : IViewportContextProvider
    {
        private readonly IRendererActiveDocumentObserver _rendererDocument;
        private ViewportContext _context;
        private double? _aspectRatio;

        public ViewportContextProvider(IRendererActiveDocumentObserver rendererDocument)
        {
            _rendererDocument = rendererDocument;
            _rendererDocument.PropertyChanged += RendererDocumentOnPropertyChanged;
            // This runs after subscribing, so a document already shown at construction is picked
            // up. A null Source here leaves Context null.
            Follow();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewportContext Context
        {
            get => _context;
            set
            {
                _context = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Context)));
            }
        }

        public double? AspectRatio
        {
            get => _aspectRatio;
            set
            {
                _aspectRatio = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AspectRatio)));
            }
        }

        private void RendererDocumentOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IRendererActiveDocumentObserver.Source))
            {
                Follow();
            }
        }

        private void Follow()
        {
            // A null Source keeps the last context rather than clearing it.
            if (_rendererDocument.Source is { } document)
            {
                Context = ViewportContext.CreateFromDocument(document);
            }
        }
    }
}
