using System.ComponentModel;
using Eltador.Cad.Documents;
using Eltador.Progress;

namespace Eltador.ViewModels.SiteContext;

/// <summary>
/// The site context of the renderer's document: the imported map data, kept in the document's
/// embedded data, with its visibility and its placement.
/// </summary>
public interface ISiteContextController : INotifyPropertyChanged
{
    ICadDocument? Document { get; }

    /// <summary>The site context of the active document; null when none is imported.</summary>
    SiteContextDocumentData? Data { get; }

    /// <summary>The placement being edited; it differs from the stored one until saved or discarded.</summary>
    SiteContextTransformation PendingTransformation { get; set; }

    bool HasPendingTransformationChanges { get; }

    Task ImportAsync(SiteContextImportParameters parameters, IProgressInfo progress, IDocumentAccess documentAccess, CancellationToken cancellationToken);

    Task SaveVisibilityAsync(IReadOnlyCollection<string> hiddenIds);

    Task ApplyTransformationAsync();

    void DiscardTransformation();

    Task RemoveAsync();
}
