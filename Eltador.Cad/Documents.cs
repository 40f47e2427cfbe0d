/*
 * Defines the contract for the CAD documents the plug-in works with. Each document exposes its
 * name, path and state flags. The collection reports the active document, lists all documents and
 * raises events as documents open, close, get renamed, change access or become active. Each event
 * argument carries the document it concerns, and both exceptions keep the document and put its
 * name into their message.
 */
using Eltador.Events;

namespace Eltador.Cad.Documents;

public interface ICadDocument
{
    string? Name { get; }
    string? Filepath { get; }
    bool IsClosed { get; }
    bool SupportsEmbeddedData { get; }
    bool IsAccessible { get; }
}

public interface ICadDocuments
{
    ICadDocument? ActiveDocument { get; }
    ICadDocument[] GetAllDocuments();
    event EventHandler<ActiveDocumentChangedEventArgs>? ActiveDocumentChanged;
    event EventHandler<DocumentOpenedEventArgs>? DocumentOpened;
    event EventHandler<DocumentClosedEventArgs>? DocumentClosed;
    event EventHandler<DocumentRenamedEventArgs>? DocumentRenamed;
    event EventHandler<DocumentAccessChangedEventArgs>? DocumentAccessChanged;
}

public class DocumentOpenedEventArgs : EventArgs
{
    /// <summary>
    /// Starts as null through null!, so whoever raises the event must set Document before handing
    /// the arguments out.
    /// </summary>
    public ICadDocument Document { get; set; } = null!;
}

public class DocumentClosedEventArgs : EventArgs
{
    public ICadDocument Document { get; set; } = null!;
}

public class DocumentRenamedEventArgs : EventArgs
{
    public ICadDocument Document { get; set; } = null!;
}

public class DocumentAccessChangedEventArgs : EventArgs
{
    public ICadDocument Document { get; set; } = null!;

    /// <summary>The documents whose access changed (the one <see cref="Document"/>).</summary>
    public ICadDocument[] Documents => [Document];
}

public class ActiveDocumentChangedEventArgs : EventArgs
{
    public ICadDocument? ActiveDocument { get; init; }
}

/// <summary>
/// If Name is null, the interpolation inserts nothing, which gives "Document  is closed".
/// </summary>
public class DocumentClosedException(ICadDocument document) : Exception($"Document {document.Name} is closed")
{
    public ICadDocument Document { get; } = document;
}

public class DocumentNotRenderedException(ICadDocument document) : Exception($"Document {document.Name} is not rendered")
{
    public ICadDocument Document { get; } = document;
}
