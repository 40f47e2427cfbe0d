using System.ComponentModel;
using Eltador.Cad.Documents;

namespace Eltador.Renderer;

/// <summary>The CAD document the renderer shows, and whether it can still be read (null without a document).</summary>
public partial interface IRendererActiveDocumentObserver : INotifyPropertyChanged
{
    ICadDocument? Source { get; }

    bool? IsSourceAccessible { get; }
}
