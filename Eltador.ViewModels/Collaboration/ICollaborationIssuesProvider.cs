using Eltador.Cad.Documents;
using SkiaSharp;

namespace Eltador.ViewModels.Collaboration;

/// <summary>The issues of one document, from where they are kept (<see cref="Source"/>).</summary>
public interface ICollaborationIssuesProvider
{
    CollaborationIssuesSource Source { get; }

    ICadDocument Document { get; }

    Task<IReadOnlyList<ICollaborationIssue>> LoadIssuesAsync(CollaborationIssuesScope scope, CancellationToken cancellationToken);

    /// <summary>A new issue, not stored until it is saved (its id is 0 until then).</summary>
    ICollaborationIssue CreateIssue();

    Task SaveIssueAsync(ICollaborationIssue issue, CancellationToken cancellationToken);

    Task DeleteIssueAsync(ICollaborationIssue issue, CancellationToken cancellationToken);

    bool CanDeleteIssue(ICollaborationIssue issue);

    bool CanArchiveIssue(IArchivableCollaborationIssue issue);

    bool CanRestoreIssue(IArchivableCollaborationIssue issue);

    Task ArchiveIssue(IArchivableCollaborationIssue issue);

    Task RestoreIssue(IArchivableCollaborationIssue issue);

    /// <summary>Drops what was loaded for an issue's editing (its full-size screenshot).</summary>
    void ClearIssueResources(ICollaborationIssue issue);
}

/// <summary>The issues kept in the document's embedded data.</summary>
public interface IEmbeddedCollaborationIssuesProvider : ICollaborationIssuesProvider, ICollaborationImageProvider
{
    /// <summary>Stores a screenshot with the document and gives its id.</summary>
    Task<Guid> StoreImageAsync(SKBitmap image);
}

/// <summary>The screenshots of the issues.</summary>
public interface ICollaborationImageProvider
{
    Task<SKBitmap?> GetImageAsync(Guid image, CancellationToken cancellationToken);

    Task<SKBitmap?> GetThumbnailAsync(Guid image, CancellationToken cancellationToken);
}
