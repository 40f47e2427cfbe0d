/*
 * Keeps one selected material entry per document in a table that holds the document weakly, so an
 * entry lasts only as long as its document, and raises an event naming the document each time a
 * selection is stored.
 */
using System.Runtime.CompilerServices;
using Eltador.Cad.Documents;

namespace Eltador.ViewModels.Materials.Listing;

/// <summary>The material each document's editor has selected, kept while the editor window is closed or reopened.</summary>
public interface ISelectedMaterialCache
{
    event EventHandler<ICadDocument>? SelectedMaterialChanged;

    void SetSelectedMaterial(ICadDocument? document, MaterialEntry entry);

    MaterialEntry? GetSelectedMaterial(ICadDocument document);
}

public class SelectedMaterialCache : ISelectedMaterialCache
{
    private readonly ConditionalWeakTable<ICadDocument, MaterialEntry> _selected = new();

    public event EventHandler<ICadDocument>? SelectedMaterialChanged;

    public void SetSelectedMaterial(ICadDocument? document, MaterialEntry entry)
    {
        // A null document falls back to the material's own document; if that is null too, nothing
        // is stored and no event is raised.
        document ??= entry.Material.Document;
        if (document is null)
        {
            return;
        }
        _selected.AddOrUpdate(document, entry);
        SelectedMaterialChanged?.Invoke(this, document);
    }

    public MaterialEntry? GetSelectedMaterial(ICadDocument document) => _selected.TryGetValue(document, out var entry) ? entry : null;
}
