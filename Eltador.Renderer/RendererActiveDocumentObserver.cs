using System.ComponentModel;
using Eltador.Cad.Documents;

namespace Eltador.Renderer;

/// <summary>
/// The document the renderer shows: the host's active document, followed as it changes, is
/// renamed, closed or changes access.
/// </summary>
public class RendererActiveDocumentObserver : IRendererActiveDocumentObserver, IDisposable
{
    private readonly ICadDocuments _documents;
    private ICadDocument? _source;

    public RendererActiveDocumentObserver(ICadDocuments documents)
    {
        _documents = documents;
        _source = documents.ActiveDocument;
        _documents.ActiveDocumentChanged += OnActiveDocumentChanged;
        _documents.DocumentRenamed += OnDocumentRenamed;
        _documents.DocumentClosed += OnDocumentClosed;
        _documents.DocumentAccessChanged += OnDocumentAccessChanged;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public ICadDocument? Source => _source;

    public bool? IsSourceAccessible => _source is null ? null : _source is { IsClosed: false, IsAccessible: true };

    public void Dispose()
    {
        _documents.ActiveDocumentChanged -= OnActiveDocumentChanged;
        _documents.DocumentRenamed -= OnDocumentRenamed;
        _documents.DocumentClosed -= OnDocumentClosed;
        _documents.DocumentAccessChanged -= OnDocumentAccessChanged;
    }

    private void OnActiveDocumentChanged(object? sender, ActiveDocumentChangedEventArgs e)
    {
        if (!ReferenceEquals(_source, e.ActiveDocument))
        {
            _source = e.ActiveDocument;
            Raise(nameof(Source));
            Raise(nameof(IsSourceAccessible));
        }
    }

    private void OnDocumentRenamed(object? sender, DocumentRenamedEventArgs e)
    {
        if (ReferenceEquals(_source, e.Document))
        {
            Raise(nameof(Source));
        }
    }

    private void OnDocumentClosed(object? sender, DocumentClosedEventArgs e)
    {
        if (ReferenceEquals(_source, e.Document))
        {
            Raise(nameof(IsSourceAccessible));
        }
    }

    private void OnDocumentAccessChanged(object? sender, DocumentAccessChangedEventArgs e)
    {
        if (ReferenceEquals(_source, e.Document))
        {
            Raise(nameof(IsSourceAccessible));
        }
    }

    private void Raise(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
