using Eltador.Cad.Documents;

namespace Eltador.ViewModels;

/// <summary>
/// The CAD documents the renderer can follow, and the one it follows. Selecting a document makes it
/// the renderer's active document and tells <see cref="DocumentSelected"/>.
/// </summary>
public class DocumentSelectViewModel(ICadDocuments cadDocuments)
{
    public ICadDocument[] Documents { get; private set; } = [];

    public ICadDocument? ActiveDocument { get; private set; }

    public event EventHandler<ICadDocument>? DocumentSelected;

    public void ReloadDocuments()
    {
        Documents = cadDocuments.GetAllDocuments().Where(d => !d.IsClosed).ToArray();
        ActiveDocument ??= cadDocuments.ActiveDocument;
        if (ActiveDocument is { IsClosed: true })
        {
            ActiveDocument = cadDocuments.ActiveDocument;
        }
    }

    public void SelectDocument(ICadDocument? document)
    {
        if (document is null || document == ActiveDocument)
        {
            return;
        }
        ActiveDocument = document;
        DocumentSelected?.Invoke(this, document);
    }
}
