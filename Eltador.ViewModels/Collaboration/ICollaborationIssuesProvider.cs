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

    /// <summary>Archives the issue and saves it.</summary>
    Task ArchiveIssue(IArchivableCollaborationIssue issue)
    {
        issue.IsArchived = true;
        return SaveIssueAsync(issue, CancellationToken.None);
    }

    /// <summary>Restores the archived issue and saves it.</summary>
    Task RestoreIssue(IArchivableCollaborationIssue issue)
    {
        issue.IsArchived = false;
        return SaveIssueAsync(issue, CancellationToken.None);
    }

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

    /// <summary>The screenshot scaled to the issue list's width.</summary>
    async Task<SKBitmap?> GetThumbnailAsync(Guid image, CancellationToken cancellationToken)
    {
        const int thumbnailWidth = 96;
        using var full = await GetImageAsync(image, cancellationToken).ConfigureAwait(false);
        if (full == null)
        {
            return null;
        }
        var height = Math.Max(1, full.Height * thumbnailWidth / Math.Max(1, full.Width));
        return full.Resize(new SKImageInfo(thumbnailWidth, height), SKFilterQuality.Medium);
    }
}
